using System.ComponentModel.Design;

namespace Telerik.SelnoRex.DebugTarget
{
    /// <summary>
    /// A target the project can be run or debugged on, listed in the IDE's debug target menu under
    /// its command and label.
    /// </summary>
    public interface IDebugLauncher
    {
        CommandID CommandId { get; }

        string Label { get; }

        /// <summary>
        /// The launcher chosen when the user has not picked one.
        /// </summary>
        bool IsDefault { get; }

        void Launch(bool isDebug);
    }
}
