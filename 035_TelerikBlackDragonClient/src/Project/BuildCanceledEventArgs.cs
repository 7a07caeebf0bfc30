/*
 * Event data that carries no values; only its type tells it apart.
 */
using System;

namespace Telerik.BlackDragon.Client.Project
{
    public class BuildCanceledEventArgs : EventArgs
    {
        public BuildCanceledEventArgs()
        {
        }
    }
}
