/*
 * Wizard page view model for advanced publish options: the visibility, push and email notification
 * flags, and the target groups fetched from the TAM service. After composition it builds
 * TamServiceUri from the configured server address and a resource string, and then loads the
 * groups as a busy action; ReloadCommand repeats that load. Before the page is shown, OnNavigating
 * stores the identifier of the page to go to next. NavigateToCommand, which is enabled only while
 * the model is not busy, packs the current choices into a PublishSettings and raises
 * NavigationRequested with that stored identifier. A load failure is logged and shown through
 * GroupsExceptionMessage and HasGroupsError.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.Services;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common.Data.TamService;
using Telerik.Ice.Client.Configuration;
using WsTamService = Telerik.BlackDragon.Client.Mobile.Services.ITamService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export]
	public class PublishAdvancedConfigurationViewModel : BusyViewModel, INavigationViewModel, INavigationEventSource, IPartImportsSatisfiedNotification
	{
		/// <summary>
		/// The reference never changes; its contents become the Groups ids in PublishSettings.
		/// </summary>
		private readonly ObservableCollection<TamGroupData> selectedGroups = new ObservableCollection<TamGroupData>();

		private string groupsExceptionMessage;
		private string tamServiceUri;
		private string nextPageIdentifier;

		private bool isSendPushesChecked;
		private bool isSendEmailsChecked;
		private bool isAppPublic;
		private bool hasGroupsError;

		public event EventHandler<NavigationEventArgs> NavigationRequested;

		public PublishAdvancedConfigurationViewModel()
		{
			TamGroups = new ObservableCollection<TamGroupData>();

			// HasGroups is computed from TamGroups, so every collection change has to raise its
			// notification by hand.
			TamGroups.CollectionChanged += delegate { RaisePropertyChanged(() => HasGroups); };

			// Enabled only while not busy; OnIsBusyChanged re-queries it.
			this.NavigateToCommand = new DelegateCommand(this.OnNavigationRequested, this.CanNavigateTo);
			this.ReloadCommand = new DelegateCommand(this.ReloadGroups);
		}

		[Import]
		public WsTamService TamService
		{
			get;
			set;
		}

		[Import]
		public IConfigurationService ConfigurationService
		{
			get;
			set;
		}

		[Import]
		public IApplicationResourcesProvider ApplicationResourcesProvider
		{
			get;
			set;
		}

		[Import]
		public Client.Logging.ILogger Logger
		{
			get;
			set;
		}

		public ObservableCollection<TamGroupData> TamGroups
		{
			get;
			private set;
		}

		public DelegateCommand NavigateToCommand
		{
			get;
			private set;
		}

		public DelegateCommand ReloadCommand
		{
			get;
			private set;
		}

		public bool HasGroups
		{
			get
			{
				return TamGroups.Any();
			}
		}

		public string GroupsExceptionMessage
		{
			get
			{
				return this.groupsExceptionMessage;
			}
			private set
			{
				if (this.groupsExceptionMessage != value)
				{
					this.groupsExceptionMessage = value;
					this.RaisePropertyChanged("GroupsExceptionMessage");
				}
			}
		}

		public string TamServiceUri
		{
			get
			{
				return this.tamServiceUri;
			}
			set
			{
				if (this.tamServiceUri != value)
				{
					this.tamServiceUri = value;
					this.RaisePropertyChanged("TamServiceUri");
				}
			}
		}

		public bool IsAppPublic
		{
			get
			{
				return this.isAppPublic;
			}
			set
			{
				if (this.isAppPublic != value)
				{
					this.isAppPublic = value;
					this.RaisePropertyChanged("IsAppPublic");
				}
			}
		}

		public bool HasGroupsError
		{
			get
			{
				return this.hasGroupsError;
			}
			set
			{
				if (this.hasGroupsError != value)
				{
					this.hasGroupsError = value;
					this.RaisePropertyChanged("HasGroupsError");
				}
			}
		}

		public bool IsSendPushesChecked
		{
			get
			{
				return this.isSendPushesChecked;
			}
			set
			{
				if (this.isSendPushesChecked != value)
				{
					this.isSendPushesChecked = value;
					this.RaisePropertyChanged("IsSendPushesChecked");
				}
			}
		}

		public bool IsSendEmailsChecked
		{
			get
			{
				return this.isSendEmailsChecked;
			}
			set
			{
				if (this.isSendEmailsChecked != value)
				{
					this.isSendEmailsChecked = value;
					this.RaisePropertyChanged("IsSendEmailsChecked");
				}
			}
		}

		public IEnumerable<TamGroupData> SelectedGroups
		{
			get
			{
				return this.selectedGroups;
			}
		}

		public void OnImportsSatisfied()
		{
			// Plain concatenation with no separator added: an address ending in "/" followed by a
			// resource "x" gives ".../x", so the slash has to come from one of the two parts.
			TamServiceUri = string.Format("{0}{1}", ConfigurationService.GeneralSection.ServerAddress, ApplicationResourcesProvider.Resources["TamServiceUri"]);

			ReloadGroups();
		}

		public void OnNavigating(object data)
		{
			// Cast, not as: data that is not a string throws InvalidCastException, while null is
			// stored as null.
			this.nextPageIdentifier = (string)data;
		}

		protected override void OnIsBusyChanged()
		{
			// Makes bound controls re-check CanNavigateTo as soon as the busy state flips.
			this.NavigateToCommand.RaiseCanExecuteChanged();

			base.OnIsBusyChanged();
		}

		protected bool CanNavigateTo()
		{
			return !IsBusy;
		}

		protected void OnNavigationRequested()
		{
			// Copying to a local prevents a race in which the last handler is removed between the
			// null check and the call.
			EventHandler<NavigationEventArgs> navigationRequestedHandler = this.NavigationRequested;

			if (null != navigationRequestedHandler)
			{
				// IsPublished is always true from this page; Groups is a deferred Select over the
				// live collection, so it reflects selectedGroups as it is when enumerated.
				var publishSettings = new PublishSettings()
				{
					IsPublished = true,
					IsPublic = this.isAppPublic,
					NotifyByPush = this.isSendPushesChecked,
					NotifyByEmail = this.isSendEmailsChecked,
					Groups = this.selectedGroups.Select(x => x.Id)
				};

				navigationRequestedHandler(this, new NavigationEventArgs(nextPageIdentifier, publishSettings));
			}
		}

		private void SetGroupsException(string exceptionMessage)
		{
			this.GroupsExceptionMessage = exceptionMessage;
			this.HasGroupsError = true;
		}

		private void ReloadGroups()
		{
			ExecuteBusyActionAsync(() => ReloadTamGroupsAsync());
		}

		/// <summary>
		/// Appends only the groups not already present (by TamGroupData equality) and removes none;
		/// for example, existing {A, B} plus service result {B, C} gives {A, B, C}. On success only
		/// HasGroupsError is cleared, and GroupsExceptionMessage keeps its last text.
		/// </summary>
		private async Task ReloadTamGroupsAsync()
		{
			try
			{
				var groups = await this.TamService.GetGroups();
				groups.Where(x => !TamGroups.Contains(x)).ForEach(x => TamGroups.Add(x));
				this.HasGroupsError = false;
			}
			catch (Exception ex)
			{
				// On failure the groups already loaded are kept, and the error is both logged and
				// shown.
				this.Logger.LogException(ex);
				SetGroupsException(ex.Message);
			}
		}
	}
}
