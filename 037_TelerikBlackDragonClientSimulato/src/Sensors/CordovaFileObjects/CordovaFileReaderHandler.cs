/*
 * Serves the FileReader calls. Each method reads the byte range from start up to but not including
 * end of a file, resolved from a possibly simulated path and checked with the device's casing
 * rule. It returns that range as a data URL, decoded text, a one-character-per-byte string or a
 * list of bytes. A missing file raises NotFound inside ExecuteWithDefaultErrorCode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    internal class CordovaFileReaderHandler : ICordovaFileObjectsHandler
    {
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ICordovaFileObjectsUtils CordovaFileObjectsUtils { get; set; }

        /// <summary>
        /// Arguments are path, start and end; the MIME type in the result comes from the path's
        /// extension.
        /// </summary>
        [CordovaMethod("readAsDataURL")]
        public void ReadAsDataUrl(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                var fileName = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                var startPosition = SensorArgumentsHelper.GetArgument<int>(arguments, 1);
                var endPosition = SensorArgumentsHelper.GetArgument<int>(arguments, 2);

                var fileBuffer = this.ReadFileContent(fileName, startPosition, endPosition);
                return CordovaFileReaderHandler.ConvertToDataUrl(fileBuffer, fileName);
            });
        }

        /// <summary>
        /// Arguments are path, encoding name, start and end; an unknown encoding name falls back to
        /// UTF-8.
        /// </summary>
        [CordovaMethod("readAsText")]
        public void ReadAsText(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                var fileName = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                var fileEncoding = SensorArgumentsHelper.GetArgument<string>(arguments, 1);
                var startPosition = SensorArgumentsHelper.GetArgument<int>(arguments, 2);
                var endPosition = SensorArgumentsHelper.GetArgument<int>(arguments, 3);

                var fileBuffer = this.ReadFileContent(fileName, startPosition, endPosition);
                var enconding = GetEncoding(fileEncoding);
                var result = enconding.GetString(fileBuffer);

                return result;
            });
        }

        /// <summary>
        /// Maps each byte to the char with the same code, 0 to 255, so the string holds one
        /// character per byte without any decoding.
        /// </summary>
        [CordovaMethod("readAsBinaryString")]
        public void ReadAsBinaryString(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                var fileName = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                var startPosition = SensorArgumentsHelper.GetArgument<int>(arguments, 1);
                var endPosition = SensorArgumentsHelper.GetArgument<int>(arguments, 2);

                var fileBuffer = this.ReadFileContent(fileName, startPosition, endPosition);
                var result = new string(fileBuffer.Select(b => (char)b).ToArray());
                return result;
            });
        }

        [CordovaMethod("readAsArrayBuffer")]
        public void ReadAsArrayBuffer(CallbackInvocator invocator, string arguments)
        {
            invocator.ExecuteWithDefaultErrorCode(() =>
            {
                var fileName = SensorArgumentsHelper.GetArgument<string>(arguments, 0);
                var startPosition = SensorArgumentsHelper.GetArgument<int>(arguments, 1);
                var endPosition = SensorArgumentsHelper.GetArgument<int>(arguments, 2);

                var fileBuffer = this.ReadFileContent(fileName, startPosition, endPosition);
                // we're returning List because json serializer will create the string like:
                // {'0': 'some value', '1': 'some other value2',...}
                // and we want an array when serializing the data i.e. ['34', '2wrw', ...]
                return fileBuffer.ToList();
            });
        }

        /// <summary>
        /// Reads endPosition minus startPosition bytes beginning at startPosition; for example,
        /// start 10 and end 25 allocate 15 bytes and read from offset 10. The stream is disposed
        /// before returning.
        /// </summary>
        private byte[] ReadFileContent(string fileName, int startPosition, int endPosition)
        {
            var fullPath = this.CordovaFileObjectsUtils.ReplaceSimulatedPathPrefixWithRealPath(fileName);
            if (this.CordovaFileObjectsUtils.FileExistsPlatformSpecific(fullPath.LocalPath))
            {
                var length = endPosition - startPosition;
                var fileBuffer = new byte[length];

                using (var stream = this.FileSystemHelper.OpenFile(fullPath.LocalPath))
                {
                    stream.Seek(startPosition, SeekOrigin.Begin);
                    stream.Read(fileBuffer, 0, length);
                }

                return fileBuffer;
            }
            // Also reached on case-sensitive devices when the requested casing differs from the
            // file on disk.
            throw new CordovaErrorException(CordovaFileError.NotFound);
        }

        /// <summary>
        /// Encoding.GetEncoding throws ArgumentException for an unrecognized name and
        /// ArgumentNullException, a subclass of it, for null; both are answered with UTF-8.
        /// </summary>
        private static Encoding GetEncoding(string encoding)
        {
            try
            {
                return Encoding.GetEncoding(encoding);
            }
            catch (ArgumentException)
            {
                return Encoding.UTF8;
            }
        }

        /// <summary>
        /// Produces data:&lt;mime&gt;;base64,&lt;payload&gt;; the extension is lower-cased, so
        /// ".PNG" and ".png" map to the same type.
        /// </summary>
        private static string ConvertToDataUrl(byte[] buffer, string fileName)
        {
            var extention = Path.GetExtension(fileName).ToLower();
            var mimeType = MimeTypeHelper.GetMimeType(extention);
            var encodedString = Convert.ToBase64String(buffer);

            var result = String.Format("data:{0};base64,{1}", mimeType, encodedString);
            return result;
        }
    }
}
