/*
 * Sends every entry except Silent ones to an optional output writer. While no writer is imported,
 * lines are kept in memory; they are flushed once imports are satisfied with a writer present.
 */
namespace Telerik.BlackDragon.Client.Controllers
{
    using System.ComponentModel.Composition;
    using System.Text;

    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Services;

    public class LogToOutputController : LogToControllerBase, IPartImportsSatisfiedNotification
    {
        private readonly StringBuilder messageToOuput;

        [Import(AllowRecomposition = true, AllowDefault = true)]
        public IOutputWriter OutputWriter { get; set; }

        public LogToOutputController()
        {
            this.messageToOuput = new StringBuilder();
        }

        protected override bool ShouldLog(LogEntryEventArgs e)
        {
            return e.Category != Category.Silent;
        }

        protected override void WriteLogText(string logOutput)
        {
            if (this.OutputWriter != null)
            {
                this.OutputWriter.WriteLine(logOutput);
            }
            else
            {
                // Without a writer, lines pile up here until OnImportsSatisfied can flush them.
                this.messageToOuput.AppendLine(logOutput);
            }
        }

        public void OnImportsSatisfied()
        {
            if (this.OutputWriter != null)
            {
                this.OutputWriter.Write(this.messageToOuput.ToString());
                // Clearing after the flush stops buffered lines from being written again on a
                // later recomposition.
                this.messageToOuput.Clear();
            }
        }
    }
}
