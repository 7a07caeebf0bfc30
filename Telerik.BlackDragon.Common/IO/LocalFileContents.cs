namespace Telerik.BlackDragon.Common.IO
{
    using System.IO;

    /// <summary>
    /// The contents of a file on the local disk, read when opened.
    /// </summary>
    public class LocalFileContents : IFileContents
    {
        public LocalFileContents(string path)
        {
            this.Path = path;
        }

        public string Path { get; private set; }

        public long Size
        {
            get { return new FileInfo(this.Path).Length; }
        }

        public Stream OpenRead()
        {
            return new FileStream(this.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        }
    }
}
