using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Holds the live sync contexts of the projects that are open.
    /// </summary>
    public interface ILiveSyncRegistry : IObjectRegistry<ILiveSyncContext>
    {
    }
}
