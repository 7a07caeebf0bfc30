/*
 * Stores map tiles as files in one folder, each written as an eight-byte expiry header followed by
 * the tile bytes. Save writes the header and tile; Load and LoadAsync both go through Read, which
 * strips the header. The volatile disposed flag is shared with thread-pool work, so it blocks
 * reads and saves and stops pending callbacks.
 */
namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// Keeps map tiles as files in a folder. Each file starts with its expiry time (UTC ticks);
    /// an expired file is deleted when it is read.
    /// </summary>
    public abstract class FileCacheBase : ICacheStorage, IDisposable
    {
        private readonly string cachePath;
        private volatile bool disposed;

        protected FileCacheBase(string cachePath)
        {
            this.cachePath = cachePath;
            // Creates any missing parent folders and does nothing if the folder already exists.
            Directory.CreateDirectory(cachePath);
        }

        public Stream Load(string fileName)
        {
            byte[] data = this.Read(fileName);
            return data != null ? new MemoryStream(data) : null;
        }

        public void LoadAsync(string fileName, Action<byte[]> callback)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                byte[] data = this.Read(fileName);
                // After Dispose the callback is skipped, even when data was read.
                if (!this.disposed)
                {
                    callback(data);
                }
            });
        }

        public void Save(string fileName, DateTime expirationDate, byte[] tile)
        {
            if (this.disposed)
            {
                return;
            }

            using (FileStream stream = File.Create(this.GetPath(fileName)))
            {
                // The date is converted to UTC so it compares against DateTime.UtcNow in Read.
                byte[] expiry = BitConverter.GetBytes(expirationDate.ToUniversalTime().Ticks);
                stream.Write(expiry, 0, expiry.Length);
                stream.Write(tile, 0, tile.Length);
            }
        }

        /// <summary>Stops handing out tiles; loads still running drop their results.</summary>
        public void Dispose()
        {
            this.disposed = true;
        }

        private string GetPath(string fileName)
        {
            // Invalid characters become underscores, so two names that differ only in such
            // characters share one file.
            foreach (char invalid in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(invalid, '_');
            }

            return Path.Combine(this.cachePath, fileName);
        }

        private byte[] Read(string fileName)
        {
            string path = this.GetPath(fileName);
            if (this.disposed || !File.Exists(path))
            {
                return null;
            }

            byte[] content = File.ReadAllBytes(path);
            // A file too short to hold the header counts as expired too.
            if (content.Length < sizeof(long) || BitConverter.ToInt64(content, 0) < DateTime.UtcNow.Ticks)
            {
                File.Delete(path);
                return null;
            }

            // A 108-byte file yields a 100-byte tile.
            byte[] tile = new byte[content.Length - sizeof(long)];
            Array.Copy(content, sizeof(long), tile, 0, tile.Length);
            return tile;
        }
    }
}
