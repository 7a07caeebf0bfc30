/*
 * Wraps a build-wizard platform item and its metadata as a bindable node in a tree. The
 * constructor builds one child adapter for each supported child import, keeps them ordered by
 * metadata, and selects a default child. Description, hints, hints title, warnings, next page,
 * information link and the Ion flag come from the selected child when there is one, and from this
 * item otherwise. Text values pass through placeholder replacement. The adapter follows one
 * platform state view model at a time, chosen from the selection, and re-raises that view model's
 * property changes as its own, while equality and hashing rest only on the wrapped item view
 * model.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    using Documentation;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;
    using Telerik.BlackDragon.Client.ComponentModel;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    using Telerik.BlackDragon.Common.Data;
    using Collections;
    
    public class PlatformItemViewModelAdapter : ViewModelBase, IEquatable<PlatformItemViewModelAdapter>
    {
        private readonly IDocumentationLinksService documentationLinksService;
        private readonly FeatureStatus itemStatus;
        /// <summary>
        /// The state view model whose PropertyChanged this adapter listens to; it is replaced only
        /// through the PlatformStateViewModel setter, so the subscription moves with it.
        /// </summary>
        private IPlatformStateViewModel platformStateViewModel;
        private PlatformItemViewModelAdapter selectedItem;
        private bool advancedConfigurationEnabled;
        /// <summary>
        /// Name-to-value map that is passed by reference to every child adapter; it fills
        /// placeholders in Name, Description, HintsTitle and Hints.
        /// </summary>
        private readonly IDictionary<string, string> placeholderValues;

        public Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard.IPlatformItemViewModel PlatformItemViewModel { get; private set; }

        public IPlatformItemViewModelMetadata Metadata { get; private set; }

        public IEnumerable<PlatformItemViewModelAdapter> Children { get; private set; }

        public string BuildDisabledWarning { get; private set; }

        public ICommand SubscribeCommand { get; private set; }

        public bool HasMultipleTargets
        {
            get 
            { 
                // Count() enumerates the ordered collection, so this is true only when two or more
                // supported children exist.
                return this.Children.Count() > 1;
            }
        }

        public bool HasSelectedItem
        {
            get
            {
                return this.SelectedItem != null;
            }
        }

        public string Name
        {
            get 
            {
                return PlaceholderHelper.ReplacePlaceholders(this.Metadata.Name, this.placeholderValues);
            }
        }

        public string HintsTitle
        {
            get 
            {
                return PlaceholderHelper.ReplacePlaceholders(this.GetHintsTitle(), this.placeholderValues);
            }
        }

        public IEnumerable<WarningViewModel> Warnings
        {
            get 
            {
                return this.GetWarnings();
            }
        }

        public string Description
        {
            get
            {
                return PlaceholderHelper.ReplacePlaceholders(this.Metadata.Description, this.placeholderValues);
            }
        }

        public string ImageName
        {
            get
            {
                return this.Metadata.ImageName;
            }
        }

        public IEnumerable<string> Hints
        {
            get
            {
                return PlaceholderHelper.ReplacePlaceholders(this.GetHints(), this.placeholderValues);
            }
        }

        public bool IsNew
        {
            get
            {
                return this.Metadata.IsNew;
            }
        }

        public string InformationUri
        {
            get 
            {
                return this.GetInformationUri();
            }
        }

        public IPlatformStateViewModel PlatformStateViewModel
        {
            get
            {
                return this.platformStateViewModel;
            }
            set
            {
                // Unsubscribing from the old instance before storing the new one keeps the adapter
                // listening to at most one state view model, so changes from a state it no longer
                // shows are not forwarded.
                if (this.platformStateViewModel != value)
                {
                    this.UnsubcribeFromStateViewModelPropertyChanged();

                    this.platformStateViewModel = value;

                    this.SubcribeFromStateViewModelPropertyChanged();

                    this.RaisePropertyChanged<IPlatformStateViewModel>(() => PlatformStateViewModel);
                }
            }
        }

        public string NextPageIdentifier
        {
            get
            {
                return this.GetNextPageIdentifier();
            }
        }

        public string AdvancedConfigurationPageIdentifier
        {
            get
            {
                // Falls back to this item when there is no selected item, like the other Get
                // helpers.
                return this.HasSelectedItem
                    ? this.SelectedItem.PlatformItemViewModel.AdvancedConfigurationPageIdentifier
                    : this.PlatformItemViewModel.AdvancedConfigurationPageIdentifier;
            }
        }

        public bool IsIonPage
        {
            get
            {
                return this.GetIsIonPage();
            }
        }

        public bool IsAvailable
        {
            get
            {
                // Status comes from the constructor; child adapters are always created with
                // FeatureStatus.Available.
                return this.itemStatus.IsAvailable;
            }
        }

        public string StatusMessage
        {
            get
            {
                return this.itemStatus.StatusMessage;
            }
        }

        public bool IsAccountUpgradeRequired
        {
            get
            {
                return this.itemStatus.IsAccountUpgradeRequired;
            }
        }

        public bool AdvancedConfigurationEnabled
        {
            get
            {
                return this.advancedConfigurationEnabled;
            }
            set
            {
                if (this.advancedConfigurationEnabled != value)
                {
                    this.advancedConfigurationEnabled = value;
                    this.RaisePropertyChanged<bool>(() => this.AdvancedConfigurationEnabled);
                }
            }
        }

        public PlatformItemViewModelAdapter SelectedItem
        {
            get
            {
                return this.selectedItem;
            }
            set
            {
                if (this.selectedItem != value)
                {
                    this.selectedItem = value;

                    // The selection decides which state view model is followed, so it is refreshed
                    // before any change notification goes out.
                    this.SetPlatformStateViewModel();

                    this.RaisePropertyChanged<PlatformItemViewModelAdapter>(() => SelectedItem);
                    
                    // These properties are computed from the selection, so bindings are told to
                    // re-read them; Name and ImageName come from this item's own metadata and are
                    // not raised here.
                    this.RaisePropertyChanged(() => this.Description);
                    this.RaisePropertyChanged(() => this.HintsTitle);
                    this.RaisePropertyChanged(() => this.Warnings);
                    this.RaisePropertyChanged(() => this.NextPageIdentifier);
                    this.RaisePropertyChanged(() => this.InformationUri);
                    this.RaisePropertyChanged(() => this.Hints);
                    this.RaisePropertyChanged(() => this.IsIonPage);
                }
            }
        }

        public PlatformItemViewModelAdapter(
            IInteractionContext interactionContext,
            IDocumentationLinksService documentationLinksService,
            Lazy<Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard.IPlatformItemViewModel,IPlatformItemViewModelMetadata> platformItemViewModel,
            FeatureStatus itemStatus,
            IDictionary<string, string> placeholderValues,
            string accountUri = null)
        {
            // Value materializes the lazy import here, so the wrapped view model exists once the
            // adapter is constructed.
            this.PlatformItemViewModel = platformItemViewModel.Value;
            this.documentationLinksService = documentationLinksService;
            this.itemStatus = itemStatus;
            this.Metadata = platformItemViewModel.Metadata;
            this.placeholderValues = placeholderValues;

            // The item's own state view model comes first; the SelectedItem assignment below may
            // replace it with the selected child's.
            this.PlatformStateViewModel = this.PlatformItemViewModel.PlatformStateViewModel;

            var orderer = new AdaptingOrderer<PlatformItemViewModelAdapter, IPlatformItemViewModelMetadata>(x => x.Metadata);

            // The command opens accountUri through Process.Start and can run only when a non-empty
            // accountUri was given; child adapters are constructed without one.
            this.SubscribeCommand = new DelegateCommand(
                () => System.Diagnostics.Process.Start(accountUri),
                () => !string.IsNullOrEmpty(accountUri));

            // Children are built recursively: only imports the interaction context supports are
            // kept, and each becomes an adapter sharing the same context, link service and
            // placeholders. The collection keeps them sorted by their metadata through the
            // orderer.
            this.Children = new OrderedObservableCollection<PlatformItemViewModelAdapter>(
                this.PlatformItemViewModel.Children
                    .Where(import => interactionContext.IsSupported(import.Metadata))
                    .Select(import => import.ToMetadataView<IPlatformItemViewModel, IPlatformItemViewModelMetadata>())
                    .Select(import => new PlatformItemViewModelAdapter(interactionContext, documentationLinksService, import, FeatureStatus.Available, placeholderValues)),
                orderer);

            // The default selection is the first child flagged IsDefault, else the first child,
            // else null when no child is supported. For example, children A, B (IsDefault) and C
            // select B; A, B and C with no flag select A.
            this.SelectedItem = this.Children.FirstOrDefault(c => c.Metadata.IsDefault) ?? this.Children.FirstOrDefault();

            // This checks the state view model in effect after selection, which may be the
            // selected child's, and the warning text embeds this item's placeholder-filled Name.
            if (this.PlatformItemViewModel != null && this.PlatformStateViewModel != null && !this.PlatformStateViewModel.IsSupportedByFramework)
            {
                this.PlatformItemViewModel.Warnings.Add(new WarningViewModel(string.Format(WarningMessages.UnsupportedPlatform, this.Name)));
            }
        }

        public override int GetHashCode() 
        {
            // The hash is 17 * 23 plus the wrapped view model's hash, or 391 when that is null.
            // Adapters that Equals treats as equal, because they wrap the same view model,
            // therefore hash alike.
            int hash = 17;
            hash = hash*23 + (PlatformItemViewModel != null ? PlatformItemViewModel.GetHashCode() : 0);
            return hash;
        }

        public bool Equals(PlatformItemViewModelAdapter other) 
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Metadata, status and selection play no part here; only the wrapped view models are
            // compared.
            return object.Equals(this.PlatformItemViewModel, other.PlatformItemViewModel);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PlatformItemViewModelAdapter);
        }

        private string GetNextPageIdentifier()
        {
            if (this.HasSelectedItem)
            {
                // This reads only the selected child's wrapped view model, one level down, while
                // IsIonPage below recurses through the selected child's own selection.
                return this.SelectedItem.PlatformItemViewModel.NextPageIdentifier;
            }

            return this.PlatformItemViewModel.NextPageIdentifier;
        }

        private bool GetIsIonPage()
        {
            if (this.HasSelectedItem)
            {
                // SelectedItem.IsIonPage recurses in turn, so the value comes from the deepest
                // selected descendant.
                return this.SelectedItem.IsIonPage;
            }

            return this.PlatformItemViewModel.IsIonPage;
        }

        private string GetInformationUri()
        {
            // A documentation path wins over a raw InformationUri. The key comes from the selected
            // child or this item, and only when it is null or empty does the method fall back to
            // the matching metadata InformationUri.
            var documentationKey = this.GetDocumentationKey();

            if (!string.IsNullOrEmpty(documentationKey))
            {
                return this.documentationLinksService.GetLink(documentationKey);
            }

            if (this.HasSelectedItem)
            {
                return this.SelectedItem.Metadata.InformationUri;
            }

            return this.Metadata.InformationUri;
        }

        private string GetDocumentationKey()
        {
            if (this.HasSelectedItem)
            {
                return this.SelectedItem.Metadata.DocumentationPath;
            }

            return this.Metadata.DocumentationPath;
        }

        private string GetHintsTitle()
        {
            // The selected child's title, itself resolved recursively, is used when it is
            // non-empty. Otherwise the method uses this item's HintsTitle metadata, and if that is
            // empty too, this item's metadata Name. Example: no selection, an empty HintsTitle and
            // Name "X" give "X".
            if (!this.HasSelectedItem || string.IsNullOrEmpty(this.SelectedItem.HintsTitle))
            {
                if (!string.IsNullOrEmpty(this.Metadata.HintsTitle))
                {
                    return this.Metadata.HintsTitle;
                }

                return this.Metadata.Name;
            }

            return this.SelectedItem.HintsTitle;
        }

        private IEnumerable<WarningViewModel> GetWarnings()
        {
            if (this.HasSelectedItem)
            {
                // This recurses into the selected child's Warnings, so the warnings shown are
                // those of the deepest selected descendant; the empty sequence covers a null
                // wrapped view model.
                return this.SelectedItem.Warnings;
            }

            if (this.PlatformItemViewModel != null)
            {
                return this.PlatformItemViewModel.Warnings;
            }

            return Enumerable.Empty<WarningViewModel>();
        }

        private IEnumerable<string> GetHints()
        {
            // The selected child's metadata hints are used only when that child resolves a
            // non-empty hint list; otherwise this item's own metadata hints are used.
            if (this.HasSelectedItem && this.SelectedItem.Hints != null && this.SelectedItem.Hints.Any())
            {
                return this.SelectedItem.Metadata.Hints;
            }

            return this.Metadata.Hints;
        }

        private void SetPlatformStateViewModel()
        {
            // Falls back to the wrapped item's state when nothing is selected or the selected
            // child has none; assigning through the property moves the PropertyChanged
            // subscription with it.
            if (!this.HasSelectedItem || this.SelectedItem.PlatformStateViewModel == null)
            {
                this.PlatformStateViewModel = this.PlatformItemViewModel.PlatformStateViewModel;
            }
            else
            {
                this.PlatformStateViewModel = this.SelectedItem.PlatformStateViewModel;
            }
        }

        private void SubcribeFromStateViewModelPropertyChanged()
        {
            // A null state view model is allowed and leaves the adapter unsubscribed.
            if (this.platformStateViewModel != null)
            {
                this.platformStateViewModel.PropertyChanged += this.PlatformStateViewModelPropertyChanged;
            }
        }

        private void UnsubcribeFromStateViewModelPropertyChanged()
        {
            if (this.platformStateViewModel != null)
            {
                this.platformStateViewModel.PropertyChanged -= this.PlatformStateViewModelPropertyChanged;
            }
        }

        private void PlatformStateViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The same property name is forwarded unchanged, so bindings on this adapter see the
            // state view model's changes under its names.
            this.RaisePropertyChanged(e.PropertyName);
        }
    }
}
