using System;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels
{
    /// <summary>
    /// Property page view model that allows users to configure how the status bar is displayed.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class iOSStatusBarPropertyPageViewModel : PropertyPageViewModelBase<EnumValueViewModel<iOSStatusBarStyle>>
    {
        /// <summary>
        /// Gets a value indicating whether the first item from the protected items list should be selected
        /// when the properties are loaded.
        /// </summary>
        /// <value>
        /// <c>True</c> if the first protected item should be selected; <c>false</c> otherwise.
        /// </value>
        protected override bool SelectFirstItemOnLoad
        {
            // The selection comes from the project's stored style rather than defaulting to the
            // first enum value.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="iOSStatusBarPropertyPageViewModel"/> class.
        /// </summary>
        public iOSStatusBarPropertyPageViewModel()
        {
            // Items are built once from every iOSStatusBarStyle value, so each style the project
            // can store has an item.
            LoadItems(EnumValueViewModel.FromType<iOSStatusBarStyle>());
        }

        protected override void LoadProjectProperties()
        {
            iOSStatusBarStyle styleValue = MobileProjectMetadataStatusBarExtensions.GetStatusBarStyle(this.ProjectMetadata);
            // First throws if the stored style has no matching item, which the full enum list in
            // the constructor rules out.
            this.SelectedItem = this.ProtectedItems.First(s => s.Value == styleValue);
        }

        public void SaveProjectProperties()
        {
            // Writes the selected enum value back; SelectedItem must be set, which
            // LoadProjectProperties does.
            MobileProjectMetadataStatusBarExtensions.SetStatusBarStyle(this.ProjectMetadata, this.SelectedItem.Value);
        }

        /// <summary>
        /// Handles a change of the selected item and raises the project property changed event.
        /// </summary>
        /// <param name="eventArgs">The <see cref="EventArgs" /> instance containing the event data.</param>
        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);
            // Any selection change, including the one made on load, marks the project as changed.
            this.RaiseProjectPropertyChanged();
        }
    }
}
