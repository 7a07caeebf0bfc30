using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Controllers;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Simulator
{
    /// <summary>
    /// Sends each log entry to the app as JSON under the "IceLogs" message name. The simulator's controller: tagged for
    /// no Visual Studio version, so the package's version filter leaves it out of the package.
    /// </summary>
    [PartMetadata("VisualStudioTargetVersion", 0)]
    public class LogToCommunicationController : LogToControllerBase
    {
        [Import]
        public ICommunicationService CommunicationService { get; set; }

        protected override void WriteLogText(string logOutput)
        {
            this.CommunicationService.SendMessage("IceLogs", logOutput);
        }

        protected override string FormatLogString(LogEntryEventArgs e)
        {
            // Serializes the whole event args object, so every public property ends up in the
            // message.
            return JsonConvert.SerializeObject(e);
        }
    }
}
