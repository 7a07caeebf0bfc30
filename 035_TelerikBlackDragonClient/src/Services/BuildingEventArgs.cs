/*
 * Generic form of the project-level building arguments that also records the item being built. The
 * build request goes to the base class.
 */
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Services
{
    public class BuildingEventArgs<T> : Telerik.BlackDragon.Client.Project.BuildingEventArgs
        where T : IBuildableItem
    {
        public T Item { get; private set; }

        public BuildingEventArgs(T item, BuildRequestData buildRequest) : base(buildRequest)
        {
            this.Item = item;
        }
    }
}
