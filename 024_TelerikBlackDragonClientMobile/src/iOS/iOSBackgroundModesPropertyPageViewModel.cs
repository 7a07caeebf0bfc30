/*
 * Edits a project's iOS background modes as a single BackgroundMode value. Loading copies the
 * value from project metadata into the property, and saving writes it back.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class iOSBackgroundModesPropertyPageViewModel : PropertyPageViewModelBase, IPartImportsSatisfiedNotification
    {
        #region Fields

        private BackgroundMode selectedBackgroundMode;

        #endregion

        #region Properties

        public BackgroundMode SelectedBackgroundMode
        {
            get { return this.selectedBackgroundMode; }
            set
            {
                // Assigning the current value again raises neither notification.
                if (this.selectedBackgroundMode != value)
                {
                    this.selectedBackgroundMode = value;

                    this.RaisePropertyChanged("SelectedBackgroundMode");
                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        #endregion

        #region Methods

        public override void SaveProjectProperties()
        {
            this.ProjectMetadata.SetBackgroundModes(this.SelectedBackgroundMode);
        }

        protected override void LoadProjectProperties()
        {
            // Loading goes through the setter, so a stored value that differs from the current one
            // also raises a project property change.
            this.SelectedBackgroundMode = this.ProjectMetadata.GetBackgroundModes();
        }

        #endregion
    }
}
