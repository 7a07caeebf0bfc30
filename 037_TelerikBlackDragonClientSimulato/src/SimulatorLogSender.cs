/*
 * Forwards log text to the imported communication service as a message tagged "IceConsole".
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Simulator
{
    [Export]
    public class SimulatorLogSender
    {
        [Import]
        public ICommunicationService CommunicationService;

        public void SendLog(string log)
        {
            this.CommunicationService.SendMessage("IceConsole", log);
        }
    }
}
