using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    /// <summary>
    /// Caches parsed source maps by path, ignoring case.
    /// </summary>
    [Export(typeof(ISourceMapRegistry))]
    public class SourceMapRegistry : ISourceMapRegistry
    {
        private readonly ConcurrentDictionary<string, SourceMapFile> sourceMaps;

        public SourceMapRegistry()
        {
            this.sourceMaps = new ConcurrentDictionary<string, SourceMapFile>(StringComparer.OrdinalIgnoreCase);
        }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public bool TryGetSourceMap(string filePath, out SourceMapFile sourceMap)
        {
            // Failed loads cache null too, so a missing or broken map stays missing until
            // ClearCache; GetOrAdd may run the loader more than once under contention.
            sourceMap = this.sourceMaps.GetOrAdd(filePath, LoadSourceMap);

            return sourceMap != null;
        }

        public void ClearCache()
        {
            this.sourceMaps.Clear();
        }

        /// <summary>
        /// Returns null when the file is absent or reading or parsing throws; the exception is
        /// logged, not rethrown.
        /// </summary>
        private SourceMapFile LoadSourceMap(string filePath)
        {
            try
            {
                if (this.FileSystemHelper.FileExists(filePath))
                {
                    var contents = this.FileSystemHelper.ReadFileAsText(filePath);
                    return SourceMapFile.ParseSourceMap(contents);
                }
            }
            catch (Exception e)
            {
                this.Logger.LogException(e);
            }

            return null;
        }
    }
}
