/*
 * Provides menu commands that act on the project currently selected in the solution explorer. Both
 * the caption and the command look up that project again on each call. With no project selected,
 * the caption falls back to DefaultCaption and Execute does nothing.
 */
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Commands
{
    public abstract class CurrentProjectMenuCommand : WelmelinProjectMenuCommand
    {
        protected abstract string DefaultCaption { get; }

        protected abstract void ExecuteCommandForProject(WelmelinProjectNode project);

        public override string GetCaption()
        {
            var project = this.SelectionService.CurrentProject<WelmelinProjectNode>();

            var captionText = project != null ? this.GetCaptionForProject(project) : this.DefaultCaption;

            return captionText;
        }

        public override void Execute()
        {
            var project = this.SelectionService.CurrentProject<WelmelinProjectNode>();
            if (project != null)
            {
                this.ExecuteCommandForProject(project);
            }
        }

        protected virtual string GetCaptionForProject(WelmelinProjectNode project)
        {
            return this.DefaultCaption;
        }

        protected override void OnSolutionSelectionChanged()
        {
            base.OnSolutionSelectionChanged();

            // This runs after the base raises CanExecuteChanged, so each selection change
            // refreshes both the enabled state and the caption.
            this.RaiseCaptionChanged();
        }
    }
}
