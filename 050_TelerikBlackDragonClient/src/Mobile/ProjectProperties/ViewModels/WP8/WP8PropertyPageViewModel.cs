/*
 * Adds two imported child pages, capabilities and requirements, to the WP8 property page view
 * model. A change on either child is reported as a change of the whole page through one shared
 * handler. Saving saves the base properties first, then capabilities, then requirements. MEF fills
 * both imports before OnImportsSatisfied attaches the handlers.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.ViewModels.WP8
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class WP8PropertyPageViewModel: Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.WP8PropertyPageViewModel
    {        
        [Import]
        public WP8CapabilitiesPropertyPageViewModel CapabilitiesViewModel { get; set; }

        [Import]
        public WP8RequirementsPropertyPageViewModel RequirementsViewModel { get; set; }

        /// <summary>
        /// Always true here; the value does not depend on the project or on either child page.
        /// </summary>
        public bool IsPlatformSupported
        {
            get
            {
                return true;
            }
        }

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            // Both children use the same handler, so a change on either one raises the same
            // page-level notification.
            this.CapabilitiesViewModel.ProjectPropertyChanged += this.OnViewModelProjectPropertyChanged;
            this.RequirementsViewModel.ProjectPropertyChanged += this.OnViewModelProjectPropertyChanged;
        }

        public override void SaveProjectProperties()
        {
            // Base properties are saved before the children, in the fixed order capabilities then
            // requirements.
            base.SaveProjectProperties();
            this.CapabilitiesViewModel.SaveProjectProperties();
            this.RequirementsViewModel.SaveProjectProperties();
        }

        private void OnViewModelProjectPropertyChanged(object sender, EventArgs args)
        {
            this.OnProjectPropertyChanged();
        }
    }
}
