/*
 * Writes formatted log lines to a file whose name is built once from the subclass's LogPrefix. The
 * writer is created lazily on the first entry and released on Dispose.
 */
namespace Telerik.BlackDragon.Client.Controllers
{
    public abstract class LogToFileControllerBase : LogToControllerBase
    {
        private SynchronizedFileLogWriter writer;
        private string logFileName;

        protected abstract string LogPrefix { get; }

        public SynchronizedFileLogWriter Writer
        {
            get
            {
                if (this.writer == null)
                {
                    this.writer = new SynchronizedFileLogWriter(this.LogFileName);
                }

                return this.writer;
            }
        }

        private string LogFileName
        {
            get
            {
                // The name is computed once and cached, so every line from this controller goes to
                // the same file.
                if (string.IsNullOrEmpty(this.logFileName))
                {
                    this.logFileName = LogHelper.CreateLogFileName(this.LogPrefix);
                }

                return this.logFileName;
            }
        }

        protected override void WriteLogText(string logOutput)
        {
            this.Writer.WriteLine(logOutput);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Only a writer that was actually created is disposed. If no entry was ever logged,
            // there is nothing to release.
            if (disposing && this.writer != null)
            {
                this.writer.Dispose();
            }
        }
    }
}
