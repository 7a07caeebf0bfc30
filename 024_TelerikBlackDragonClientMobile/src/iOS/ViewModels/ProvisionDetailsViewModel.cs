/*
 * Shows one provision's details and lists its certificates as X509CertificateViewModel items, each
 * built with the identity store's Identities. Setting Provision rebuilds the list and raises
 * notifications for every derived property. Those properties return neutral values (false,
 * MinValue, empty, empty string) while no provision is set. The view is sorted by Status and
 * grouped by IsValid, and the class listens weakly both to the view and to the identity
 * collection. A change in the view reselects the first valid certificate, while a change in the
 * identities refreshes the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Data;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Cryptography;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels
{
    /// <summary>
    /// NonShared gives every importer its own instance, so screens do not share the current
    /// provision or selection.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class ProvisionDetailsViewModel : ItemSelectionViewModel<X509CertificateViewModel>, IPartImportsSatisfiedNotification, IWeakEventListener
    {
        private Provision provision;

        [Import]
        public ICryptographicIdentityStoreService CryptographicIdentityStoreService
        {
            get;
            set;
        }

        /// <summary>
        /// Uses local time, so a provision expiring exactly now counts as expired, and with no
        /// provision the result is false.
        /// </summary>
        public bool IsProvisionExpired
        {
            get { return this.HasProvision && this.provision.ExpirationDate <= DateTime.Now; }
        }

        public bool IsAppStore
        {
            get { return this.HasProvision && this.provision.ProvisionType == Common.Data.MobileService.ProvisionType.AppStore; }
        }

        public DateTime ExpirationDate
        {
            get { return this.HasProvision ? this.provision.ExpirationDate : DateTime.MinValue; }
        }

        public IEnumerable<string> ProvisionedDevices
        {
            get { return this.HasProvision ? this.provision.ProvisionedDevices : Enumerable.Empty<string>(); }
        }

        public string ApplicationID
        {
            // For example, prefix "ABC" and identifier "com.x.app" give "ABC.com.x.app".
            get { return this.HasProvision ? string.Format("{0}.{1}", this.provision.ApplicationIdentifierPrefix, this.provision.ApplicationIdentifier) : string.Empty; }
        }

        public bool HasProvision
        {
            get { return this.provision != null; }
        }

        public Provision Provision
        {
            get { return this.provision; }
            set
            {
                // Assigning the same provision again triggers no rebuild and no notifications.
                if (this.provision != value)
                {
                    this.provision = value;
                    this.OnSelectedProvisionChanged();
                }
            }
        }

        /// <summary>
        /// False so that the selection comes from TrySelectValidCertificate, which picks a valid
        /// certificate rather than whichever sorts first.
        /// </summary>
        protected override bool SelectFirstItemOnLoad
        {
            get
            {
                return false;
            }
        }

        protected override ICollectionView CreateCollectionView(IEnumerable source)
        {
            // With no provision, the view is built over an empty sequence.
            IEnumerable<X509Certificate2> certificates = this.provision == null ? Enumerable.Empty<X509Certificate2>() : this.provision.Certificates;
            // Select is deferred, so the wrappers are created when the sequence is enumerated.
            IEnumerable<X509CertificateViewModel> viewModels = certificates.Select(certificate => new X509CertificateViewModel(certificate, this.CryptographicIdentityStoreService.Identities));
            ICollectionView collectionView = base.CreateCollectionView(viewModels);

            // Sort by status
            string expirationDatePropertyName = PropertySupport.ExtractPropertyName((X509CertificateViewModel certificate) => certificate.Status);
            // The sort is ascending on the Status property.
            collectionView.SortDescriptions.Add(new SortDescription(expirationDatePropertyName, ListSortDirection.Ascending));

            // Group by valid
            string validPropertyName = PropertySupport.ExtractPropertyName((X509CertificateViewModel certificate) => certificate.IsValid);
            collectionView.GroupDescriptions.Add(new PropertyGroupDescription(validPropertyName));

            // The weak listener means the view does not keep this view model alive through the
            // subscription.
            CollectionChangedEventManager.AddListener(collectionView, this);

            return collectionView;
        }

        #region IPartImportsSatisfiedNotification Members

        /// <summary>
        /// Runs after MEF sets CryptographicIdentityStoreService, because the import is still null
        /// in the constructor.
        /// </summary>
        public void OnImportsSatisfied()
        {
            CollectionChangedEventManager.AddListener(this.CryptographicIdentityStoreService.Identities, this);
        }

        #endregion IPartImportsSatisfiedNotification Members

        #region IWeakEventListener Members

        /// <summary>
        /// If the sender is this instance's own ItemsView, a valid certificate is reselected; any
        /// other collection, such as the identities, refreshes the view. Returning false tells
        /// other managers the event was not handled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager))
            {
                if (sender != null && this.ItemsView == sender)
                {
                    this.TrySelectValidCertificate();
                }
                else
                {
                    this.ItemsView.Refresh();
                }
                return true;
            }

            return false;
        }

        #endregion IWeakEventListener Members

        /// <summary>
        /// The certificate list is rebuilt only when a provision is set, but the notifications are
        /// raised in every case.
        /// </summary>
        private void OnSelectedProvisionChanged()
        {
            if (this.HasProvision)
            {
                this.RefreshCertificates();
            }

            this.RaisePropertyChanged(() => this.ExpirationDate);
            this.RaisePropertyChanged(() => this.ProvisionedDevices);
            this.RaisePropertyChanged(() => this.ApplicationID);
            this.RaisePropertyChanged(() => this.IsProvisionExpired);
            this.RaisePropertyChanged(() => this.IsAppStore);
            this.RaisePropertyChanged(() => this.HasProvision);
        }

        private void RefreshCertificates()
        {
            // Before the view exists there is nothing to reset, and the first CreateCollectionView
            // call reads the current provision anyway.
            if (this.ItemsView != null)
            {
                this.Reset();
                this.TrySelectValidCertificate();
            }
        }

        private void TrySelectValidCertificate()
        {
            // The selection becomes null when no certificate is valid.
            this.SelectedItem = this.ItemsView.Cast<X509CertificateViewModel>().FirstOrDefault(vm => vm.IsValid);
        }
    }
}
