/*
 * Offers the provisioning profiles from MobileProvisionStoreService as selectable items and keeps
 * the chosen signing certificate in a separate property. SelectedProvision is another name for
 * SelectedItem. The collection view is built over the store's Provisions and watched through a
 * weak CollectionChanged subscription, so the view does not keep this object alive. When the
 * collection changes while nothing is selected, the first entry of Items is selected
 * automatically. Callers can narrow the list with SetItemsFilter.
 */
using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Data;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Extensions;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Client.Mobile.Extensions;
using Telerik.BlackDragon.Client.Mobile.iOS.Properties;
using System.Windows;
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.Deployment
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class iOSCodesigningOptionsViewModel : ItemSelectionViewModel<Provision>, IWeakEventListener
	{
		/// <summary>
		/// Returned through the ItemsFilter override and replaced only by SetItemsFilter.
		/// </summary>
		private Predicate<Provision> itemsFilter;
		private X509CertificateViewModel selectedCertificate;

		[Import]
		public IMobileProvisionStoreService MobileProvisionStoreService { get; set; }

		[Import]
		public ICryptographicIdentityStoreService CryptographicIdentityStoreService { get; set; }

		public Provision SelectedProvision
		{
			get
			{
				return SelectedItem;
			}
			set
			{
				SelectedItem = value;
			}
		}

		public X509CertificateViewModel SelectedCertificate
		{
			get
			{
				return this.selectedCertificate;
			}

			set
			{
				if (this.selectedCertificate != value)
				{
					this.selectedCertificate = value;
					RaisePropertyChanged("SelectedCertificate");
				}
			}
		}

		/// <summary>
		/// Stores the predicate first, then calls OnItemsFilterUpdated so the base class works with
		/// the new one.
		/// </summary>
		public void SetItemsFilter(Predicate<Provision> filter)
		{
			this.itemsFilter = filter;

			OnItemsFilterUpdated();
		}

		protected override Predicate<Provision> ItemsFilter
		{
			get
			{
				return this.itemsFilter;
			}
		}

		protected override System.ComponentModel.ICollectionView CreateCollectionView(IEnumerable source)
		{
			// The list comes from MobileProvisionStoreService, so the service must be imported
			// before the view is created.
			var viewSource = new CollectionViewSource { Source = MobileProvisionStoreService.Provisions };

			CollectionChangedEventManager.AddListener(viewSource.View, this);

			return viewSource.View;
		}

		#region IWeakEventListener

		/// <summary>
		/// Reports true only for CollectionChangedEventManager events, which tells the manager they
		/// were handled, and false for any other manager.
		/// </summary>
		bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(CollectionChangedEventManager))
			{
				OnCollectionCollectionChanged(this, (NotifyCollectionChangedEventArgs)e);
				return true;
			}

			return false;
		}

		#endregion

		private void OnCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (SelectedItem == null)
			{
				// An empty Items gives null, so the selection stays empty until a later change
				// adds an entry.
				SelectedItem = this.Items.Cast<Provision>().FirstOrDefault();
			}
		}
	}
}
