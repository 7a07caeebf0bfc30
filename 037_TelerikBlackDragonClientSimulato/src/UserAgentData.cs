/*
 * Text form of one user agent and its version bounds, parsed by UserAgentInfo.
 */
namespace Telerik.BlackDragon.Client.Simulator
{
    public class UserAgentData
    {
        public string MinVersion { get; set; }
        public string MaxVersion { get; set; }
        public string UserAgent { get; set; }
    }
}
