/*
 * Adds a typed reference to the canceled item on top of the project-level cancellation arguments.
 */
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Services
{
    public class BuildCanceledEventArgs<T> : Telerik.BlackDragon.Client.Project.BuildCanceledEventArgs
        where T : IBuildableItem
    {
        public T Item { get; private set; }

        public BuildCanceledEventArgs(T item)
        {
            this.Item = item;
        }
    }
}
