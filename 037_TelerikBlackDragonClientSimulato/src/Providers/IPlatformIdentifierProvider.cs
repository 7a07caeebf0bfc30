/*
 * Exposes a single read-only string identifying the current platform.
 */
namespace Telerik.BlackDragon.Client.Simulator.Providers
{
    public interface IPlatformIdentifierProvider
    {
        string PlatformIdentifier { get; }
    }
}
