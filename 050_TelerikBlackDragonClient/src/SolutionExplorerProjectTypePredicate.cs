/*
 * Keeps the inherited ProjectTypeIdentity in step with the Welmelin project selected in Solution
 * Explorer. When MEF has set SelectionService, OnImportsSatisfied subscribes to SelectionChanged
 * and computes the identity once. Each later selection change recomputes it, so the identity
 * always matches the current selection.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Exported through MEF as an IInteractionPredicate, and imports SelectionService from the
    /// container.
    /// </summary>
    [Export(typeof(IInteractionPredicate))]
    internal class SolutionExplorerProjectTypePredicate : ProjectTypePredicateBase, IPartImportsSatisfiedNotification
    {
        [Import]
        public ISolutionExplorerSelectionService SelectionService { get; set; }

        public void OnImportsSatisfied()
        {
            // This runs here because both steps use SelectionService, which is only assigned once
            // imports are satisfied. The immediate update covers a selection that already exists
            // before any change event fires.
            this.SubscribeSelectionEvents();
            this.UpdateProjectTypeIdentity();
        }

        private void SubscribeSelectionEvents()
        {
            this.SelectionService.SelectionChanged += this.OnSelectionChanged;
        }

        /// <summary>
        /// The identity is rebuilt from the selected project's type GUIDs. It becomes null when the
        /// selection is not an Welmelin project.
        /// </summary>
        void UpdateProjectTypeIdentity()
        {
            var project = this.SelectionService.CurrentProject<WelmelinProjectNode>();
            if (project != null)
            {
                var projectTypeIdentities = project.Metadata.GetProjectTypeGuids();
                this.ProjectTypeIdentity = new ProjectTypeIdentity(projectTypeIdentities);
            }
            else
            {
                this.ProjectTypeIdentity = null;
            }
        }

        private void OnSelectionChanged(object sender, System.EventArgs eventArgs)
        {
            this.UpdateProjectTypeIdentity();
        }
    }
}
