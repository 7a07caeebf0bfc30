using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    /// <summary>
    /// The open client projects: each project node is registered when it has loaded and
    /// unregistered when it is disposed.
    /// </summary>
    public interface IWelmelinProjectRegistry : IObjectRegistry<WelmelinProjectNode>
    {
    }
}
