namespace Telerik.BlackDragon.Common.IO
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// File contents held in memory.
    /// </summary>
    public class MemoryFileContents : IFileContents
    {
        private readonly byte[] data;

        public MemoryFileContents(byte[] data)
        {
            // The array is kept without copying, so changing it later changes these contents; null
            // becomes empty.
            this.data = data ?? new byte[0];
        }

        public MemoryFileContents(string text)
            : this(text, null)
        {
        }

        public MemoryFileContents(string text, Encoding encoding)
            : this((encoding ?? new UTF8Encoding(false)).GetBytes(text ?? string.Empty))
        {
        }

        public long Size
        {
            get { return this.data.LongLength; }
        }

        public Stream OpenRead()
        {
            // The stream is read-only over the shared array.
            return new MemoryStream(this.data, false);
        }
    }
}
