/*
 * Navigator helpers that find the project behind the first selected item, and that make one item
 * the only selection by toggling states.
 */
using System.Linq;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Services
{
    public static class ProjectNavigatorServiceExtensions
    {
        public static T SelectedProject<T>(this IProjectNavigatorService navigatorService)
            where T : class, IProject
        {
            IProject project = null;
            // Only the first selected item counts. With nothing selected, or with an item that is
            // neither a project nor a project item, the result is null.
            var selectedItem = navigatorService.SelectedItems.FirstOrDefault();

            if (selectedItem is IProject)
            {
                project = (IProject)selectedItem;
            }
            else if (selectedItem is IProjectItem)
            {
                project = ((IProjectItem)selectedItem).Project;
            }

            // A project that is not of type T also gives null.
            return project as T;
        }

        public static IProject SelectedProject(this IProjectNavigatorService navigatorService)
        {
            return navigatorService.SelectedProject<IProject>();
        }

        /// <summary>
        /// If only the given item is selected, nothing happens. Otherwise, the other selected items are deselected and the
        /// given item is selected.
        /// </summary>
        public static void SelectSingleItem(this IProjectNavigatorService projectNavigatorService, IDocumentItem item)
        {
            if (projectNavigatorService.SelectedItems.Count() == 1 &&
                projectNavigatorService.SelectedItems.Contains(item))
            {
                return;
            }
            
            // Every currently selected item is toggled, which deselects it.
            foreach (var selectedItem in projectNavigatorService.SelectedItems)
            {
                selectedItem.ToggleSelectionState();
            }

            // If the item was one of several selected items, the loop deselected it, so this
            // toggle selects it again.
            item.ToggleSelectionState();
        }
    }
}
