/*
 * One debuggable target that combines identifier, title, location, page identifier, platform and
 * framework with frontend location data. It also supports equality, change notification and
 * disposal, and BeginDebuggingAsync opens a connection using the chosen debugger type.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.WebInspector
{
    public interface IRemoteDebuggable : IEquatable<IRemoteDebuggable>, INotifyPropertyChanged, IDebuggableFrontendLocationProvider, IDisposable
    {
        string ApplicationIdentifier { get; }

        string Title { get; }

        Uri Location { get; }

        string PageIdentifier { get; }

        DevicePlatform Platform { get; }

        ProjectFramework Framework { get; }

        Task<IConnection> BeginDebuggingAsync(DebuggerType debuggerType);
    }
}
