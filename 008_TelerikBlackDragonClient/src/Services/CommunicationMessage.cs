/*
 * Pairs a channel name with a message string. Both values are set only in the constructor.
 */
namespace Telerik.BlackDragon.Client.Services
{
    public class CommunicationMessage
    {
        public string Channel { get; private set; }

        public string Message { get; private set; }

        public CommunicationMessage(string channel, string message)
        {
            this.Channel = channel;
            this.Message = message;
        }
    }
}
