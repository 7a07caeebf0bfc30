/*
 * Gives the build wizard dialog the pages that MEF discovers under the "BuildWizardPage" contract,
 * with each page part created new for each dialog. Once the imports are in place, it also creates
 * a WP8 platform state view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard
{
	[Export, PartCreationPolicy(CreationPolicy.NonShared)]
	public class BuildWizardDialogViewModel : WizardViewModelBase, IPartImportsSatisfiedNotification
	{
		private IPlatformStateViewModel wP8PlatformStateViewModel;

		[ImportMany("BuildWizardPage", AllowRecomposition = true, RequiredCreationPolicy = CreationPolicy.NonShared)]
		public new ICollection<Lazy<IWizardPage, IWizardPageMetadata>> ImportedPages { get { return this.PageCollection; } }

		[Import]
		public IPlatformStateViewModelFactory PlatformStateViewModelFactory { get; set; }

		public IPlatformStateViewModel WP8PlatformStateViewModel
		{
			get
			{
				return this.wP8PlatformStateViewModel;
			}
			set
			{
				if(this.wP8PlatformStateViewModel != value)
				{
					this.wP8PlatformStateViewModel = value;
					this.RaisePropertyChanged("WP8PlatformStateViewModel");
				}
			}
		}

		public new void OnImportsSatisfied()
		{
			base.OnImportsSatisfied();
			// The factory is only set once imports are satisfied, so it cannot be used before this
			// point.
			this.WP8PlatformStateViewModel = this.PlatformStateViewModelFactory.Create(DevicePlatform.WP8);
		}
	}
}
