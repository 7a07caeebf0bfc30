/*
 * Service provider that also exposes DTE, the extension folder, and lifecycle events.
 */
using System;

using EnvDTE;

namespace Telerik.BlackDragon.Client
{
    public interface ISelnoRex : IServiceProvider
    {
        event EventHandler Initialized;
        event EventHandler VsInitialized;
        event EventHandler Disposing;

        DTE DTE { get; }
        string ExtensionRootFolder { get; }
        bool IsVsInitialized { get; }
    }
}
