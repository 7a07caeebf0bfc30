namespace Telerik.BlackDragon.Common.IO
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// Creates file contents from the usual sources.
    /// </summary>
    public static class FileContents
    {
        public static IFileContents FromString(string text, Encoding encoding = null)
        {
            // Without an encoding the text is stored as UTF-8 with no byte order mark.
            return new MemoryFileContents(text, encoding);
        }

        public static IFileContents FromByteArray(byte[] data)
        {
            return new MemoryFileContents(data);
        }

        public static IFileContents FromFilePath(string path)
        {
            return new LocalFileContents(path);
        }

        public static IFileContents FromFileInfo(FileInfo fileInfo)
        {
            // The full path is kept, so a relative FileInfo is fixed against the current directory
            // now.
            return new LocalFileContents(fileInfo.FullName);
        }
    }
}
