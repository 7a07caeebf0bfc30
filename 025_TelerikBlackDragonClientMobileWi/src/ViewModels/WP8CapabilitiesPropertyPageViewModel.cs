/*
 * Non-shared MEF view model for the WP8 capabilities page. The base class shows the enum values;
 * this class supplies the stored selection through GetEnabledEnumValues and writes it back in
 * SaveProjectProperties using the capability extension methods. Once imports are satisfied, it
 * creates the WP8 platform state view model.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Extensions;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class WP8CapabilitiesPropertyPageViewModel : EnumValuePropertyPageViewModelBase<WP8Capability>
    {
        private IPlatformStateViewModel platformStateViewModel;

        [Import]
        public IPlatformStateViewModelFactory PlatformStateViewModelFactory
        {
            get;
            set;
        }

        public IPlatformStateViewModel PlatformStateViewModel
        {
            get
            {
                return this.platformStateViewModel;
            }
            set
            {
                // The interface comparison is by reference, so a change notification is raised
                // only when a different instance is assigned.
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
                return "Capabilities";
            }
        }

        public WP8CapabilitiesPropertyPageViewModel()
        {
            // Formatted once at construction; WarningMessage has no later setter calls in this
            // class.
            this.WarningMessage = string.Format(WarningMessages.UnsupportedPlatform, DevicePlatform.WP8.GetDisplayName());
        }

        public override void OnImportsSatisfied()
        {
            // The base runs first, then the factory is used; PlatformStateViewModelFactory is only
            // set once MEF has satisfied the imports, so it cannot be used in the constructor.
            base.OnImportsSatisfied();

            this.PlatformStateViewModel = this.PlatformStateViewModelFactory.Create(DevicePlatform.WP8);
        }

        public override void SaveProjectProperties()
        {
            // An empty selection clears the property, which stores the same empty string that
            // SetWP8Capabilities would write for an empty list.
            if (this.EnabledItems.Any())
            {
                // Each enabled item wraps a nullable-style value, so Value.Value pulls out the
                // underlying WP8Capability.
                this.ProjectMetadata.SetWP8Capabilities(this.EnabledItems.Select(viewModel => viewModel.Value.Value));
            }
            else
            {
                this.ProjectMetadata.ClearWP8Capabilities();
            }
        }

        protected override IEnumerable<WP8Capability> GetEnabledEnumValues()
        {
            return this.ProjectMetadata.GetWP8Capabilities();
        }
    }
}
