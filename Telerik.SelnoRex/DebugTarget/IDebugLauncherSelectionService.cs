using System;
using System.Collections.Generic;

namespace Telerik.SelnoRex.DebugTarget
{
    /// <summary>
    /// Holds the debug targets the IDE lists and the one chosen in its debug target menu; a
    /// project's launcher starts the chosen one.
    /// </summary>
    public interface IDebugLauncherSelectionService
    {
        event EventHandler DebugLaunchersChanged;

        IDebugLauncher CurrentDebugLauncher { get; set; }

        IEnumerable<IDebugLauncher> DebugLaunchers { get; }

        void SetCurrentDebugTarget(Guid guidDebugTargetType, uint debugTargetTypeId, string bstrCurrentDebugTarget);
    }
}
