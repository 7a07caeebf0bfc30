/*
 * Generic form of the project-level built arguments: the base keeps the build result and this
 * class adds the typed item.
 */
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Services
{
    public class BuiltEventArgs<T> : Telerik.BlackDragon.Client.Project.BuiltEventArgs
        where T : IBuildableItem
    {
        public T Item { get; private set; }

        public BuiltEventArgs(T item, BuildResultData result) : base(result)
        {
            this.Item = item;
        }
    }
}
