/*
 * Manages output writers; one overload builds a writer from OutputInfo and returns it, the other
 * registers an existing writer.
 */
using System;

using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IOutputService
    {
        event EventHandler<EventArgs<IOutputWriter>> OutputAdded;
        event EventHandler<EventArgs<IOutputWriter>> OutputRemoved;

        IOutputWriter AddOutput(OutputInfo outputInfo);
        void AddOutput(IOutputWriter outputWriter);
        void RemoveOutput(IOutputWriter outputWriter);
    }
}
