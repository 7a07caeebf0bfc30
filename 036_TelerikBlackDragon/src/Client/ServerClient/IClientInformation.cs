/*
 * Exposes one read-only string: the client name for the user agent.
 */
namespace Telerik.BlackDragon.Client.ServerClient
{
    public interface IClientInformation
    {
        string UserAgentClientName { get; }
    }
}
