/*
 * Packs a set of project source files into a zip archive at an output path, logging the file list
 * first. The public method makes sure the output file exists, opens it for writing and passes the
 * stream to a private overload that owns the zip writer. Each file is stored under its
 * project-relative path. If none of them is ".abproject", that file is added from the source root
 * when it exists on disk.
 */
using System.IO;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Common.Helpers;
using SharpCompress.Common;
using SharpCompress.Writers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Client.Build.Services
{
    public class CompressionService
    {
        public CompressionService(ILogger logger, IFileSystemHelper fileSystemHelper)
        {
            this.logger = logger;
            this.fileSystemHelper = fileSystemHelper;
        }

        public void CompressFiles(IEnumerable<SourceFile> sourceFiles, string sourceFilesRoot, string outputPath, Compression compression)
        {
            this.logger.LogMessage(string.Format("Packing files {0} with root {1}.", string.Join(", ", sourceFiles.Select(x => x.ProjectRelativePath)), sourceFilesRoot));
            this.fileSystemHelper.EnsureFileExists(outputPath);

            using (var destinationStream = this.fileSystemHelper.OpenFileForWriting(outputPath))
            {
                CompressFiles(sourceFiles, sourceFilesRoot, destinationStream, compression);
            }
        }

        private static void CompressFiles(IEnumerable<SourceFile> sourceFiles, string sourceFilesRoot, Stream destinationStream, Compression compression)
        {
            var abprojectIncluded = false;
            // Compression type and deflate level come from the caller's Compression value.
            // Disposing the writer finishes the archive before the outer method disposes the
            // stream.
            using (var writer = WriterFactory.Open(destinationStream, ArchiveType.Zip, new SharpCompress.Writers.Zip.ZipWriterOptions(compression.CompressionType) { DeflateCompressionLevel = compression.DeflateCompressionLevel }))
            {
                foreach (var sourceFile in sourceFiles)
                {
                    // The match is ordinal and ignores case, so ".ABPROJECT" also counts and
                    // prevents a second copy below.
                    if (sourceFile.ProjectRelativePath.EqualsOrdinalIgnoreCase(".abproject"))
                    {
                        abprojectIncluded = true;
                    }
                    writer.Write(sourceFile.ProjectRelativePath, sourceFile.GetSourcePath(sourceFilesRoot));
                }

                if (!abprojectIncluded)
                {
                    // Only the root-level file is checked, under the same entry name used for
                    // matching.
                    var abproject = Path.Combine(sourceFilesRoot, ".abproject");
                    if (File.Exists(abproject))
                    {
                        writer.Write(".abproject", abproject);
                    }
                }
            }
        }

        private readonly ILogger logger;
        private readonly IFileSystemHelper fileSystemHelper;
    }
}
