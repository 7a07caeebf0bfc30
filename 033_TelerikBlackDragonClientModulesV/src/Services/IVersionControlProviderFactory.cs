/*
 * Maps a root path to the IVersionControlProvider that callers use for it.
 */
using Telerik.BlackDragon.Common.VersionControl.Providers;

namespace Telerik.BlackDragon.Client.Modules.VersionControl.Services
{
    public interface IVersionControlProviderFactory
    {
        IVersionControlProvider GetProvider(string rootPath);
    }
}
