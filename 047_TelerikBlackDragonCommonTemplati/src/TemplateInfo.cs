/*
 * Pairs an opened template archive with its source path, and disposes the archive when the pair is
 * disposed, if one is set.
 */
using System;
using SharpCompress.Archives;
using System.IO;

namespace Telerik.BlackDragon.Common.Templating
{
    public class TemplateInfo : IDisposable
    {
        public IArchive Archive { get; set; }

        public string Path { get; set; }

        public TemplateInfo(IArchive package, string path)
        {
            this.Archive = package;
            this.Path = path;
        }

        public void Dispose()
        {
            if (this.Archive != null)
            {
                this.Archive.Dispose();
            }
        }
    }
}
