/*
 * Event arguments that carry a named target object; both values are fixed at construction.
 */
using System;

namespace Telerik.BlackDragon.Client.CommandModel
{
    public class CommandTargetEventArgs : EventArgs
    {
        public string Name
        {
            get;
            private set;
        }
        public object Target
        {
            get;
            private set;
        }

        public CommandTargetEventArgs(string name, object target)
        {
            this.Name = name;
            this.Target = target;
        }
    }
}
