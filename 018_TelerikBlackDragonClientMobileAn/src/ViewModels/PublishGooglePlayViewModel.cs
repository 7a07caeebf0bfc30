/*
 * Drives the Google Play publish page for Android. After MEF imports the identity store, it wraps
 * the store's identities in a filtered collection view and selects the first match. It also
 * listens weakly for collection changes, so that HasIdentity is raised again and a selection is
 * made once an identity appears. Building is allowed only when an identity is selected and the
 * page is not busy, and the chosen identity's alias goes into the build request as
 * AndroidCodesigningIdentity.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Data;
    using Telerik.BlackDragon.Client.Mobile.Android.Properties;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Client.Security;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.Data.MobileService;


    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PublishGooglePlayViewModel : PublishViewModelBase, IPartImportsSatisfiedNotification, IWeakEventListener
    {
        ICryptographicIdentity selectedIdentity;

        [Import]
        public ICryptographicIdentityStoreService CryptographicIdentityStoreService
        {
            get;
            set;
        }

        public ICollectionView Identities
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the filtered view, so it reflects only identities that pass
        /// IsValidGooglePlayCertificate.
        /// </summary>
        public bool HasIdentity
        {
            get { return !this.Identities.IsEmpty; }
        }

        public virtual bool SupportsCertificateValidation
        {
            get { return true; }
        }

        public virtual string CertificationAuthority
        {
            get { return Resources.CertificationAuthority_GooglePlay; }
        }

        public ICryptographicIdentity SelectedIdentity
        {
            get { return this.selectedIdentity; }
            set
            {
                // Equal values are ignored. On a real change, the build command asks CanBuild
                // again, because CanBuild depends on this property.
                if (this.selectedIdentity != value)
                {
                    this.selectedIdentity = value;
                    this.RaisePropertyChanged("SelectedIdentity");
                    this.BuildCommand.RaiseCanExecuteChanged();
                }
            }
        }

        protected override DevicePlatform Platform
        {
            get { return DevicePlatform.Android; }
        }

        protected override string NextPageIdentifier
        {
            get { return "PublishWizardGooglePlayDownloadPage"; }
        }

        /// <summary>
        /// Runs after the store import is set, which GetGooglePlayIdentities needs. The order
        /// matters, because SelectFirstIdentity reads the Identities view built just before it.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.GetGooglePlayIdentities();
            this.SelectFirstIdentity();
        }

        protected override bool CanBuild()
        {
            return this.SelectedIdentity != null && !this.IsBusy;
        }

        protected override Task<BuildRequestData> GetBuildRequestDataAsync()
        {
            // Expects a selected identity, which CanBuild requires before a build can start.
            BuildRequestData buildRequestData = this.CreateBuildRequest();
            buildRequestData.Properties["AndroidCodesigningIdentity"] = this.SelectedIdentity.Alias;
            return Task.FromResult(buildRequestData);
        }

        protected virtual bool IsValidGooglePlayCertificate(ICryptographicIdentity identity)
        {
            // An identity qualifies when it comes from the Android certification authority and its
            // certificate stays valid until at least GooglePlayPurpose.GooglePlayBefore.
            return identity.IsAndroidCertificationAuthority() && identity.Certificate.NotAfter >= GooglePlayPurpose.GooglePlayBefore;
        }

        void GetGooglePlayIdentities()
        {
            // The filter casts each item to ICryptographicIdentity and calls the virtual check, so
            // a subclass can change which identities are shown.
            var identities = new CollectionView(this.CryptographicIdentityStoreService.Identities)
            {
                Filter = i => IsValidGooglePlayCertificate((ICryptographicIdentity)i)
            };

            // The weak listener keeps the view from holding this view model alive; change events
            // arrive in ReceiveWeakEvent.
            CollectionChangedEventManager.AddListener(identities, this);

            this.Identities = identities;
        }

        void SelectFirstIdentity()
        {
            // Keeps an existing choice and fills the selection only when it is empty and the view
            // has items.
            if (!this.Identities.IsEmpty && this.SelectedIdentity == null)
            {
                this.SelectedIdentity = this.Identities.OfType<ICryptographicIdentity>().FirstOrDefault();
            }
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Returning false for any other manager reports the event as not handled.
            if (managerType == typeof(CollectionChangedEventManager))
            {
                this.RaisePropertyChanged(() => this.HasIdentity);
                this.SelectFirstIdentity();
                return true;
            }

            return false;
        }
    }
}
