/*
 * Backs the Windows Phone 8 requirements page, a list of WP8Requirement values that can be
 * switched on or off, built on the generic enum page base. The enabled values come from the
 * project metadata through GetEnabledEnumValues and are written back in SaveProjectProperties.
 * Once MEF imports are satisfied, a WP8 platform state view model is created from the imported
 * factory.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.Mobile.Core;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Extensions;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WP8RequirementsPropertyPageViewModel : EnumValuePropertyPageViewModelBase<WP8Requirement>
    {
        private IPlatformStateViewModel platformStateViewModel;

        [Import]
        public IPlatformStateViewModelFactory PlatformStateViewModelFactory { get; set; }

        public IPlatformStateViewModel PlatformStateViewModel
        {
            get
            {
                return this.platformStateViewModel;
            }
            set
            {
                if (this.platformStateViewModel != value)
                {
                    this.platformStateViewModel = value;
                    this.RaisePropertyChanged("PlatformStateViewModel");
                }
            }
        }

        public string WarningMessage { get; private set; }

        public override string Header
        {
            get
            {
                return "Requirements";
            }
        }

        public WP8RequirementsPropertyPageViewModel()
        {
            // The warning is fixed at construction and always names the WP8 platform.
            this.WarningMessage = string.Format(WarningMessages.UnsupportedPlatform, DevicePlatform.WP8.GetDisplayName());
        }

        /// <summary>
        /// The factory is an import, so it is first usable here and not in the constructor; the
        /// base handling runs before it.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            this.PlatformStateViewModel = this.PlatformStateViewModelFactory.Create(DevicePlatform.WP8);
        }

        public override void SaveProjectProperties()
        {
            // With no enabled items the stored requirements are cleared rather than saved as an
            // empty list.
            if (this.EnabledItems.Any())
            {
                // Reads Value.Value of each enabled item view model to get the requirement that is
                // stored.
                this.ProjectMetadata.SetWP8Requirements(this.EnabledItems.Select(viewModel => viewModel.Value.Value));
            }
            else
            {
                this.ProjectMetadata.ClearWP8Requirements();
            }
        }

        protected override IEnumerable<WP8Requirement> GetEnabledEnumValues()
        {
            return this.ProjectMetadata.GetWP8Requirements();
        }
    }
}
