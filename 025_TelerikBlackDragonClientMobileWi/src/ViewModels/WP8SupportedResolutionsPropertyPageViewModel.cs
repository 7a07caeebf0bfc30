/*
 * Lets the user pick which Windows Phone resolutions the project supports, and writes the choice
 * back to the project metadata. Each WP8SupportedResolutionViewModel wraps one enum value with a
 * display name and an IsEnabled flag. Changes to that flag are raised through its own
 * ProjectPropertyChanged event. The page view model builds one such item per enum value, sets the
 * flags from the project on load, and forwards every item's event as its own project-change
 * notification. On save, it writes only the enabled values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Telerik.BlackDragon.Client.Mobile.Core.UI;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Extensions;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.CordovaPlugins;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels
{
    /// <summary>
    /// View model of a supported resolution entity from Windows Phone configuration.
    /// </summary>
    public class WP8SupportedResolutionViewModel : ViewModelBase
    {
        private bool isEnabled;

        /// <summary>
        /// Enumeration value.
        /// </summary>
        public WP8SupportedResolution Value { get; private set; }

        /// <summary>
        /// Display name for the UI.
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Indicates whether the setting is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                // Only a real change notifies, so reloading a flag that already matches the
                // project raises neither event.
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    RaisePropertyChanged("IsEnabled");
                    // This event is separate from the UI PropertyChanged and is the one the page
                    // listens to for project changes.
                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Fires when project property changes.
        /// </summary>
        public event EventHandler ProjectPropertyChanged;

        public WP8SupportedResolutionViewModel(EnumValueViewModel<WP8SupportedResolution> supportedResolutionEnumValueViewModel)
        {
            this.Value = supportedResolutionEnumValueViewModel.Value;
            this.DisplayName = supportedResolutionEnumValueViewModel.DisplayName;
        }

        private void RaiseProjectPropertyChanged()
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // instance, even if a handler is removed in between.
            var handler = this.ProjectPropertyChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// View model for the supported resolutions project property page.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class WP8SupportedResolutionsPropertyPageViewModel : PropertyPageViewModelBase
    {
        public IEnumerable<WP8SupportedResolutionViewModel> SupportedResolutions { get; private set; }

        public WP8SupportedResolutionsPropertyPageViewModel()
        {
            // ToList builds the items once, so loading, subscribing and saving all act on the same
            // instances; a lazy Select would create fresh items on each pass.
            SupportedResolutions = EnumValueViewModel.FromType<WP8SupportedResolution>()
                .Select(x => new WP8SupportedResolutionViewModel(x))
                .ToList();
        }

        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();
            this.SubscribeForProjectPropertyChanged();
        }

        public override void SaveProjectProperties()
        {
            // Writes the enabled values in list order; if none are enabled, an empty sequence is
            // written.
            ProjectMetadata.SetWP8SupportedResolutions(
                SupportedResolutions
                .Where(x => x.IsEnabled)
                .Select(x => x.Value));
        }

        private void SubscribeForProjectPropertyChanged()
        {
            foreach (var supportedResolution in SupportedResolutions)
            {
                // Each subscription attaches one handler to one item and is handed to
                // AddEventSubscription, so disposing it detaches that handler.
                var subscription = Observable.FromEventPattern(h => supportedResolution.ProjectPropertyChanged += h, h => supportedResolution.ProjectPropertyChanged -= h)
                    .Subscribe(_ => this.RaiseProjectPropertyChanged());

                AddEventSubscription(subscription);
            }
        }

        protected override void LoadProjectProperties()
        {
            // Duplicates in the stored list collapse, and stored values not in the enum match no
            // item.
            var loadedResolutionsSet = new HashSet<WP8SupportedResolution>(ProjectMetadata.GetWP8SupportedResolutions());

            foreach (var viewModel in this.SupportedResolutions)
            {
                // Every item is assigned, so one absent from the project is cleared: if the stored
                // list holds only one value, all other items end up false.
                viewModel.IsEnabled = loadedResolutionsSet.Contains(viewModel.Value);
            }
        }
    }
}
