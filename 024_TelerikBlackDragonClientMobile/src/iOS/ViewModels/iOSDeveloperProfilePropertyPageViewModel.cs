/*
 * Lists the iOS developer profiles that match the project's iOS application identifiers, and saves
 * the chosen profile's provision and codesigning identity back to the project. Changes to either
 * the provision store or the identity store trigger the same rebuild, which is posted through the
 * imported SynchronizationContext. The rebuild clears the list, matches profiles for each distinct
 * identifier, removes duplicates and wraps each profile for display. It then restores the
 * selection from the provision and identity already stored in the project. A flag held for the
 * whole rebuild stops selections made during it from being reported as project edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.iOS.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
	public class iOSDeveloperProfilePropertyPageViewModel : PropertyPageViewModelBase<iOSDeveloperProfileViewModel>, IMobilePropertyPageViewModel, INotifyDataErrorInfo
    {
		/// <summary>
		/// True from the start of RefreshProvisionsAsync until after SetSelectedItem has been
		/// awaited, so it also covers the asynchronous reads of the stored provision and identity.
		/// </summary>
		private bool isInitializingProvisions;

		[Import]
		internal IMobileProvisionStoreService MobileProvisionStoreService
		{
			get;
			set;
		}

		[Import]
	    internal ICryptographicIdentityStoreService CryptographicIdentityStoreService
	    {
		    get;
		    set;
	    }

		[Import]
		internal IDeveloperProfileMatcher DeveloperProfileMatcher { get; set; }

		[Import]
		internal SynchronizationContext SynchronizationContext
		{
			get;
			set;
		}

		/// <summary>
		/// Returns false so that selection comes only from matching the project's saved provision
		/// and identity in SetSelectedItem.
		/// </summary>
		protected override bool SelectFirstItemOnLoad
		{
			get { return false; }
		}

		protected override ICollectionView CreateCollectionView(System.Collections.IEnumerable source)
		{
			var collectionView = base.CreateCollectionView(source);

			// Rows are grouped by the value of their Provision property, so profiles that share a
			// provision appear under one group.
			collectionView.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("Provision"));

			return collectionView;
		}

		protected override void LoadProjectProperties()
		{
			// Any add, remove or reset in the provision store's collection rebuilds the whole
			// list; the event arguments are ignored.
			var provisionStoreSubscription = Observable
				.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
					eventHandler => MobileProvisionStoreService.Provisions.CollectionChanged += eventHandler,
					eventHandler => MobileProvisionStoreService.Provisions.CollectionChanged -= eventHandler)
				.Subscribe(eventPattern => this.RefreshProvisions());

			AddEventSubscription(provisionStoreSubscription);

		    var identitySubscription = Observable
		        .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
		            eventHandler => this.CryptographicIdentityStoreService.Identities.CollectionChanged += eventHandler,
		            eventHandler => this.CryptographicIdentityStoreService.Identities.CollectionChanged -= eventHandler)
		        .Subscribe(eventPattern => this.RefreshProvisions());

            AddEventSubscription(identitySubscription);

            // Fills the list once at load time, without waiting for a store change.
            RefreshProvisions();
		}

		public void SaveProjectProperties()
		{
			// With no selection, the provision and identity already in the project are left as
			// they are.
			if (this.SelectedItem != null)
			{
				ProjectContext.Project.SetMobileProvision(this.SelectedItem.Provision);
				ProjectContext.Project.SetCodesigningIdentity(DevicePlatform.iOS, this.SelectedItem.DeveloperProfile.CryptographicIdentity);
			}
		}

		protected override void OnSelectedItemChanged(EventArgs eventArgs)
		{
			base.OnSelectedItemChanged(eventArgs);

			// Selections made by the rebuild itself are not reported, so only user choices mark
			// the project as changed.
			if (!this.isInitializingProvisions)
			{
				RaiseProjectPropertyChanged();
			}
		}

		private void RefreshProvisions()
		{
			// Every refresh, including the first, runs RefreshProvisionsAsync through the context
			// instead of on the thread that raised the collection event.
			this.SynchronizationContext.Post(() => this.RefreshProvisionsAsync());
		}

		private async Task RefreshProvisionsAsync()
		{
			this.isInitializingProvisions = true;
			// Clearing first means the rebuilt list replaces the old rows instead of being
			// appended to them.
			this.ProtectedItems.Clear();

			var applicationIdentifiers = this.ProjectMetadata.GetApplicationIdentifiers(DevicePlatform.iOS);
			var profiles = new List<DeveloperProfile>();

			// Distinct stops a repeated identifier from being matched twice. Different identifiers
			// can still return the same profile, which the grouping below handles.
			foreach (var applicationIdentifier in applicationIdentifiers.Distinct())
			{
				profiles.AddRange(this.DeveloperProfileMatcher.Match(applicationIdentifier));
			}

			// The anonymous-type key compares Certificate, CryptographicIdentity and Provision by
			// value, and the first profile of each group is kept. For example, two identifiers
			// that both match one profile produce two list entries, which collapse to a single
			// row.
			var distinctProfiles = profiles
				.GroupBy(profile => new
				{
					Certificate = profile.Certificate,
					CryptographicIdentity = profile.CryptographicIdentity,
					Provision = profile.Provision,
				})
				.Select(group => group.First());

			this.LoadItems(distinctProfiles.Select(p => new iOSDeveloperProfileViewModel(p)));

			await this.SetSelectedItem();

			this.isInitializingProvisions = false;
		}

        private async Task SetSelectedItem()
        {
            var provision = await this.ProjectContext.Project.GetMobileProvision();
            var iosIdentity = await this.ProjectContext.Project.GetCodesigningIdentity(DevicePlatform.iOS);

            // If either stored value is missing, this method selects nothing.
            if (provision != null && iosIdentity != null)
            {
                // A row is chosen only if its provision and identity both match and it has an
                // identity (IsValid). If several rows match, the first in list order wins.
                this.SelectedItem = this.ProtectedItems.FirstOrDefault(p => p.Provision.Equals(provision) && p.IsValid && p.DeveloperProfile.CryptographicIdentity.Equals(iosIdentity));
            }
        }
    }

    /// <summary>
    /// Display wrapper around a matched DeveloperProfile. It exposes the provision for grouping,
    /// the certificate name, and whether the profile has an identity.
    /// </summary>
    public class iOSDeveloperProfileViewModel
    {
        private readonly Services.DeveloperProfile developerProfile;

        internal iOSDeveloperProfileViewModel(Services.DeveloperProfile developerProfile)
	    {
            this.developerProfile = developerProfile;
        }

	    public Provision Provision
	    {
		    get
		    {
				return this.developerProfile.Provision;
		    }
	    }

	    public string CommonName
	    {
		    // Passing false for the second argument makes GetNameInfo read the simple name from
		    // the certificate's subject, not from its issuer.
		    get { return this.developerProfile.Certificate.GetNameInfo(X509NameType.SimpleName, false); }
	    }

        public bool IsValid
        {
            get
            {
                // A profile whose certificate has no cryptographic identity is still listed but is
                // never auto-selected.
                return this.developerProfile.CryptographicIdentity != null;
            }
        }

        internal DeveloperProfile DeveloperProfile
        {
            get { return this.developerProfile; }
        }
    }
}
