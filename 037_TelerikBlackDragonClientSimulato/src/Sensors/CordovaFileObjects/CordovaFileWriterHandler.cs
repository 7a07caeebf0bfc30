/*
 * Serves the FileWriter calls truncate and write. The target path is mapped to a real path, opened
 * through FileSystemHelper.OpenFileForWriting and changed in place, and the stream is disposed
 * before the result goes back. truncate returns the new length, and write returns the number of
 * bytes written.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    internal class CordovaFileWriterHandler : ICordovaFileObjectsHandler
    {
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ICordovaFileObjectsUtils CordovaFileObjectsUtils { get; set; }

        [CordovaMethod("truncate")]
        public void Truncate(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                var path = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                var size = SensorArgumentsHelper.GetArgument<int>(arguments, 1);

                var fullPath = this.CordovaFileObjectsUtils.ReplaceSimulatedPathPrefixWithRealPath(path);

                using (var stream = this.FileSystemHelper.OpenFileForWriting(fullPath.LocalPath))
                {
                    // SetLength cuts the file to size, or extends it when size is larger; the
                    // stream's resulting length is the reply.
                    stream.SetLength(size);
                    return stream.Length;
                }
            });
        }

        [CordovaMethod("write")]
        public void Write(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                var path = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                // we're parsing JToken because cordova passes either array of bytes or base-64 string
                var contentToWrite = SensorArgumentsHelper.GetArgument<JToken>(arguments, 1);
                // The byte offset where writing starts; existing bytes from there on are
                // overwritten for the length of the content.
                var position = SensorArgumentsHelper.GetArgument<int>(arguments, 2);
                // Only consulted when the content arrives as a string.
                var isBinary = SensorArgumentsHelper.GetArgument<bool>(arguments, 3);

                var fullPath = this.CordovaFileObjectsUtils.ReplaceSimulatedPathPrefixWithRealPath(path);
                
                var binaryContent = CordovaFileWriterHandler.GetContentToWrite(isBinary, contentToWrite);
                using (var stream = this.FileSystemHelper.OpenFileForWriting(fullPath.LocalPath))
                {
                    stream.Seek(position, SeekOrigin.Begin);
                    stream.Write(binaryContent, 0, binaryContent.Length);
                }

                return binaryContent.Length;
            });
        }

        /// <summary>
        /// An array token is read element by element as bytes. A string is base-64 decoded when
        /// isBinary is set and UTF-8 encoded otherwise; for example, "hi" gives two bytes. Any
        /// other token type is read as a string and base-64 decoded.
        /// </summary>
        private static byte[] GetContentToWrite(bool isBinary, JToken contentToWrite)
        {
            switch (contentToWrite.Type)
            {
                case JTokenType.Array:
                    return ((JArray)contentToWrite).Select(x => (byte)x).ToArray();

                case JTokenType.String:
                    if (isBinary)
                    {
                        return Convert.FromBase64String(contentToWrite.Value<string>());
                    }

                    return System.Text.Encoding.UTF8.GetBytes(contentToWrite.Value<string>());

                default: // Convert to bytes as if it is base-64 encoded
                    return Convert.FromBase64String(contentToWrite.Value<string>());
            }
        }
    }
}
