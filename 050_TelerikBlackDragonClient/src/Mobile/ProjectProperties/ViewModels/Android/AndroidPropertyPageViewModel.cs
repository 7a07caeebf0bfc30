/*
 * Adds an imported Android permissions page to the Android property page view model. A change on
 * the permissions page is reported as a change of the whole page, and saving the page also saves
 * the permissions. MEF fills the import before OnImportsSatisfied runs, which is where the handler
 * is attached.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Android.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.ViewModels.Android
{
    /// <summary>
    /// NonShared makes MEF build a new instance for each import, so each page gets its own
    /// permissions child rather than a shared one.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class AndroidPropertyPageViewModel : Telerik.BlackDragon.Client.Mobile.Android.ViewModels.AndroidPropertyPageViewModel
    {        
        [Import]
        public AndroidPermissionsPropertyPageViewModel PermissionsViewModel { get; set; }

        public override void OnImportsSatisfied()
        {
            // The base setup runs first, then the handler is attached to the already-imported
            // permissions view model.
            base.OnImportsSatisfied();

            this.PermissionsViewModel.ProjectPropertyChanged += this.OnViewModelProjectPropertyChanged;
        }

        public override void SaveProjectProperties()
        {
            base.SaveProjectProperties();
            // The base properties are saved before the permissions properties.
            this.PermissionsViewModel.SaveProjectProperties();
        }

        private void OnViewModelProjectPropertyChanged(object sender, EventArgs args)
        {
            this.OnProjectPropertyChanged();
        }
    }
}
