/*
 * Exposes the current debug launchers and an event signalling their change.
 */
using System;
using System.Collections.Generic;
using Telerik.SelnoRex.DebugTarget;

namespace Telerik.BlackDragon.Client
{
    public interface IDebugLauncherProvider
    {
        event EventHandler DebugLaunchersChanged;

        IEnumerable<IDebugLauncher> Launchers { get; }
    }
}
