/*
 * Tracks output targets: adding or removing one raises the matching event, and CurrentOutput gets
 * or sets the selected one.
 */
using System;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IOutputManager
    {
        IOutputTarget CurrentOutput { get; set; }

        event EventHandler<EventArgs<IOutputTarget>> OutputAdded;
        event EventHandler<EventArgs<IOutputTarget>> OutputRemoved;

        void AddOutput(IOutputTarget outputTarget);
        void RemoveOutput(IOutputTarget outputTarget);
    }
}
