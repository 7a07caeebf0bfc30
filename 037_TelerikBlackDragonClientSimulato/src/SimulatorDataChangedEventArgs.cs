/*
 * Event data that carries the script string passed when simulator data changes; UpdateScript can
 * also be reassigned after construction.
 */
using System;

namespace Telerik.BlackDragon.Client.Simulator
{
    public class SimulatorDataChangedEventArgs : EventArgs
    {
        private String updateScript;

        public String UpdateScript
        {
            get { return this.updateScript; }
            set { this.updateScript = value; }
        }

        public SimulatorDataChangedEventArgs(string updateScript)
        {
            this.updateScript = updateScript;
        }
    }
}
