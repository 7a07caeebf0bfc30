using System.ComponentModel.Design;

namespace Telerik.SelnoRex.DebugTarget
{
    /// <summary>
    /// Base of the launchers: subclasses set the command and label and do the launch.
    /// </summary>
    public abstract class DebugLauncher : IDebugLauncher
    {
        public CommandID CommandId { get; protected set; }

        public string Label { get; protected set; }

        public virtual bool IsDefault
        {
            get { return false; }
        }

        public abstract void Launch(bool isDebug);
    }
}
