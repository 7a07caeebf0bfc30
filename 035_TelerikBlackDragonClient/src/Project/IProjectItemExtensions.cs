/*
 * Locates a project item in the tree by walking up through its parents.
 */
namespace Telerik.BlackDragon.Client.Project
{
    public static class IProjectItemExtensions
    {
        public static bool IsRootItem(this IProjectItem item)
        {
            return item.Parent is IProject;
        }

        public static T ParentOfType<T>(this IProjectItem item) where T : IProjectItemContainer
        {
            if (item.Parent is T)
            {
                return (T)item.Parent;
            }

            var parentProjectItem = item.Parent as IProjectItem;

            if (parentProjectItem != null)
            {
                return ParentOfType<T>(parentProjectItem);
            }

            // Reached when a parent that does not match is also not a project item, such as the
            // project itself. The result is then null for reference types.
            return default(T);
        }
    }
}
