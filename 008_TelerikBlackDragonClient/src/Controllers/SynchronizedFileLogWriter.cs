/*
 * Appends text lines to one log file, one write at a time per instance. The constructor opens the
 * file right away through Initialize, creating its folder if needed. WriteLine takes the lock,
 * then writes and flushes each line, and Dispose closes the writer.
 */
using System;
using System.IO;
using System.Text;

namespace Telerik.BlackDragon.Client.Controllers
{
    public class SynchronizedFileLogWriter : IDisposable
    {
        private readonly object lockMe = new object();
        private readonly string logFileName;
        protected FileStream fs;

        private bool disposed;

        private StreamWriter fw;

        public string FullLogFileName
        {
            get
            {
                return this.logFileName;
            }
        }

        public string LogFileName
        {
            get
            {
                return this.logFileName;
            }
        }

        public SynchronizedFileLogWriter(string logFileName)
        {
            this.logFileName = logFileName;
            // The file is opened here, so an invalid or inaccessible path throws from the
            // constructor.
            this.Initialize();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void WriteLine(string message)
        {
            this.ExecuteLocked(() => this.WriteLineLocked(message));
        }

        protected void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.DisposeManagedResources();
                }
            }
            this.disposed = true;
        }

        protected virtual void DisposeManagedResources()
        {
            if (fs != null)
            {
                this.fw.Close();
            }
        }

        protected void Initialize()
        {
            this.ExecuteLocked(() =>
            {
                string directory = Path.GetDirectoryName(this.logFileName);

                // For a bare name such as app.log the directory part is empty and no folder is
                // created; for logs\app.log the logs folder is created if missing.
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                this.fs = new FileStream(this.FullLogFileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                this.fw = new StreamWriter(this.fs, Encoding.UTF8);
                this.fw.AutoFlush = false;
                if (this.fs.Position > 0)
                {
                    this.fw.Flush();
                }
            });
        }

        protected virtual void WriteLineLocked(string message)
        {
            // Seeking to the end moves the stream to the file's current length, which other
            // handles allowed by FileShare.ReadWrite may have extended.
            this.fs.Seek(0L, SeekOrigin.End);
            this.fw.WriteLine(message);
            // AutoFlush is off, so this flush is what pushes each line to the file before the lock
            // is released.
            fw.Flush();
        }

        private void ExecuteLocked(Action action)
        {
            // lockTaken turns true only when Monitor.Enter acquires the lock, so the finally block
            // releases it only then, even if the action throws.
            bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(this.lockMe, ref lockTaken);

                action();
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(this.lockMe);
                }
            }
        }
    }
}
