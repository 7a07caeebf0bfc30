using System.Reactive.Disposables;
using System.Runtime.InteropServices;

using Telerik.BlackDragon.Client.DevTools;

namespace Telerik.BlackDragon.Client.Mobile.DeviceManagement.Views
{
    /// <summary>
    /// This GUID identifies the tool window, so changing it makes Visual Studio treat it as a
    /// different window.
    /// </summary>
    [Guid("56A42315-7B9F-419E-878F-4A345E4B907C")]
    public class DebugOnDeviceToolWindow : DevToolsWindowBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DebugOnDeviceToolWindow" /> class.
        /// </summary>
        public DebugOnDeviceToolWindow()
            : base("Debug On Device")
        {
        }
    }
}
