/*
 * Quick checks on a project item: it can be viewed if its document type allows viewing, and opened
 * if it is neither open nor opening.
 */
namespace Telerik.BlackDragon.Client.Project
{
    public static class ProjectItemExtensions
    {
        public static bool CanView(this IProjectItem projectItem)
        {
			return projectItem.DocumentType != null && projectItem.DocumentType.CanView;
        }

        public static bool CanOpen(this IProjectItem projectItem)
        {
            return !projectItem.IsOpen && !projectItem.IsOpening;
        }
    }
}
