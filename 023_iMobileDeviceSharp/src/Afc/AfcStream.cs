/*
 * Adapts an open AFC file handle to a synchronous Stream by blocking on the client's async calls.
 * Position and length are cached locally. Read and Write advance the cache without a device call,
 * while the Position setter, Seek and SetLength send their changes to the device. Close releases
 * the handle on the device.
 */
using System;
using System.IO;
using System.Linq;

namespace iMobileDeviceSharp.Afc
{
    internal class AfcStream : System.IO.Stream
    {
        private readonly AfcClient client;
        private readonly long handle;
        private readonly FileAccess access;
        private long length;

        internal long Handle => this.handle;

        internal AfcStream(AfcClient client, long handle, long length, FileAccess access)
        {
            this.client = client;
            this.handle = handle;
            this.access = access;
            this.length = length;
        }

        public override void Flush()
        {
            // do nothing, read/write operations are always synchronous
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin: this.Position = offset; break;
                case SeekOrigin.Current: this.Position += offset; break;
                // End is measured from the cached length, which includes bytes written through
                // this stream.
                case SeekOrigin.End: this.Position = this.Length + offset; break;
            }

            return this.Position;
        }

        public override void SetLength(long value)
        {
            this.client.SetLengthAsync(this.handle, value).Wait();
            this.length = value;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Never asks for bytes past the cached end: with length 100, position 90 and count 32,
            // only 10 are requested, and at the end the request is 0.
            var actualCount = Math.Min(count, this.Length - this.Position);
            var bytesFromFile = this.client.ReadFileAsync(this.handle, actualCount).Result;

            Array.Copy(bytesFromFile, 0, buffer, offset, bytesFromFile.Length);
            // Updates the cached position directly rather than through Position, so no extra seek
            // is sent to the device.
            this.SetLocaPosition(this.position + bytesFromFile.Length);

            return bytesFromFile.Length;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Skip and Take copy just the requested slice of the caller's buffer into a new array.
            var bytesWritten = this.client.WriteFileAsync(this.handle, buffer.Skip(offset).Take(count).ToArray()).Result;

            this.SetLocaPosition(this.position + bytesWritten);
        }

        /// <summary>
        /// ReadWrite access makes the stream both readable and writable.
        /// </summary>
        public override bool CanRead => this.access != FileAccess.Write;

        public override bool CanSeek => true;

        public override bool CanWrite => this.access != FileAccess.Read;

        public override long Length => this.length;

        private long position;

        public override long Position
        {
            get
            {
                return this.position;
            }

            set
            {
                this.position = value;
                this.client.SetPositionAsync(this.handle, value).Wait();
            }
        }

        private void SetLocaPosition(long newPosition)
        {
            this.position = newPosition;

            // Writing past the cached end grows the cached length to match.
            if (newPosition > this.length)
            {
                this.length = newPosition;
            }
        }

        public override void Close()
        {
            this.client.CloseFileAsync(this.handle).Wait();
        }
    }
}
