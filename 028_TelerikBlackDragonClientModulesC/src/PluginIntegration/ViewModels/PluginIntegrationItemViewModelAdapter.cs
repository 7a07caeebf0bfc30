/*
 * Wraps one lazily exported plugin-integration page item so the UI can show its metadata and
 * mirror the item's own notifications. Construction forces the lazy value. From then on,
 * property-changed notifications from the item are re-raised under the same name, and its busy
 * content and busy flag are copied whenever it reports a busy change. Equality and hashing use
 * only the wrapped item, so two adapters over the same item count as equal in sets and lookups.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Telerik.BlackDragon.Client.Mobile;
    using Telerik.BlackDragon.Client.UI.ViewModels;

    /// <summary>
    /// Adapter for IPluginIntegrationPageItemViewModel. It can adapt an exported plugin integration view model and
    /// it exposes a preloaded metadata that can be used in scenarios as preview.
    /// </summary>
    public class PluginIntegrationItemViewModelAdapter : BusyViewModel, IEquatable<PluginIntegrationItemViewModelAdapter>
    {
        public IPluginIntegrationPageItemViewModel PageItemViewModel { get; private set; }

        public IPageItemViewModelMetadata Metadata { get; private set; }

        public PluginIntegrationItemViewModelAdapter(Lazy<IPluginIntegrationPageItemViewModel, IPageItemViewModelMetadata> viewModel)
        {
            // Reading Value creates the exported item now rather than on first use, and its
            // metadata is captured alongside it.
            this.PageItemViewModel = viewModel.Value;
            this.Metadata = viewModel.Metadata;

            SubscribeForPropertyChanged();
            SubscribeForIsBusyChanged();
        }

        public string Name { get { return this.Metadata.Name; } }

        public string HintsTitle { get { return this.Metadata.HintsTitle; } }

        public string Description { get { return this.Metadata.Description; } }

        public IEnumerable<string> Hints { get { return this.Metadata.Hints; } }

        /// <summary>
        /// The hash is 17 * 23 plus the item's hash, giving 391 when the item is null; this stays
        /// consistent with Equals, which also compares only the item.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var result = 17;
                result = (result * 23) + (this.PageItemViewModel != null ? this.PageItemViewModel.GetHashCode() : 0);

                return result;
            }
        }

        public bool Equals(PluginIntegrationItemViewModelAdapter other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Object.Equals handles nulls, so two adapters whose items are both null compare
            // equal.
            return Equals(this.PageItemViewModel, other.PageItemViewModel);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as PluginIntegrationItemViewModelAdapter);
        }

        private void SubscribeForPropertyChanged()
        {
            var notifyPropertyChanged = this.PageItemViewModel as INotifyPropertyChanged;
            if (notifyPropertyChanged != null)
            {
                // Removing the handler before adding it keeps it attached only once, even if
                // subscription runs again for the same item.
                notifyPropertyChanged.PropertyChanged -= this.OnPropertyChanged;
                notifyPropertyChanged.PropertyChanged += this.OnPropertyChanged;
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaisePropertyChanged(e.PropertyName);
        }

        private void SubscribeForIsBusyChanged()
        {
            var busyViewModel = this.PageItemViewModel as BusyViewModel;
            if (busyViewModel != null)
            {
                busyViewModel.IsBusyChanged -= this.OnIsBusyPropertyChanged;
                busyViewModel.IsBusyChanged += this.OnIsBusyPropertyChanged;
            }
        }

        private void OnIsBusyPropertyChanged(object sender, EventArgs e)
        {
            var pageItemViewModel = (BusyViewModel)sender;

            // BusyContent is copied before IsBusy, so by the time the busy flag changes, the
            // content already matches the item's.
            this.BusyContent = pageItemViewModel.BusyContent;
            this.IsBusy = pageItemViewModel.IsBusy;
        }
    }
}
