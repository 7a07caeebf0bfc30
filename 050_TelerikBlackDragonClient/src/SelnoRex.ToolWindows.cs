using Microsoft.VisualStudio.Shell;
using Telerik.BlackDragon.Client.DataNavigator.Views;
using Telerik.BlackDragon.Client.Mobile.DeviceManagement.Views;
using Telerik.BlackDragon.Client.Tutorials.Views;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// The tool windows that the package's commands and services open.
    /// </summary>
    [ProvideToolWindow(typeof(DataNavigatorToolWindow))]
    [ProvideToolWindow(typeof(DeviceListingToolWindow))]
    [ProvideToolWindow(typeof(DebugOnDeviceToolWindow))]
    [ProvideToolWindow(typeof(TutorialsToolWindow))]
    public sealed partial class SelnoRex
    {
    }
}
