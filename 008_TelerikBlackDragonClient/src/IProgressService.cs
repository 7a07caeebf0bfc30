/*
 * Announces interactive tasks as they are pushed and popped, passing each task descriptor in the
 * event arguments.
 */
using System;

namespace Telerik.BlackDragon.Client
{
    public interface IProgressService
    {
        event EventHandler<EventArgs<IInteractiveTaskDescriptor>> InteractiveTaskPopped;
        event EventHandler<EventArgs<IInteractiveTaskDescriptor>> InteractiveTaskPushed;
    }
}
