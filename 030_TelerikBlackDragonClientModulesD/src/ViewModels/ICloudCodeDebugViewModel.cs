namespace Telerik.BlackDragon.Client.Modules.DataNavigator.ViewModels
{
    using System;

    /// <summary>
    /// The view model of a cloud code debug view; the view factory disposes it when the view closes.
    /// </summary>
    public interface ICloudCodeDebugViewModel : IDisposable
    {
    }
}
