/*
 * Defines the iOS entry in the build wizard's platform list, with its title, description and icon
 * given in the export attribute. Its child items are all exports under the "iOSBuildSubItem"
 * contract, imported lazily with their metadata. Its platform state view model is created for iOS
 * by the injected factory once per instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.BuildWizard
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[WizardPlatformViewModelExport("BuildWizardPageItem", "BuildWizardiOSItem",
	new[] { "Build your project for testing on devices." },
	DevicePlatform = DevicePlatform.iOS,
	Name = "iOS",
	Description = "Build your project for testing on iOS devices.",
	ImageName = "ios-icon")]
	class iOSBuildViewModel : PlatformItemViewModelBase
	{
		private readonly IPlatformStateViewModel platformStateViewModel;

		[ImportMany("iOSBuildSubItem", typeof(IPlatformItemViewModel))]
		public override ICollection<Lazy<IPlatformItemViewModel, IDictionary<string, object>>> Children
		{
			// The property has no setter, so MEF adds the imported children into the collection
			// returned here.
			get { return this.children; }
		}

		public override IPlatformStateViewModel PlatformStateViewModel
		{
			get
			{
				return this.platformStateViewModel;
			}
		}

		[ImportingConstructor]
		public iOSBuildViewModel(
			IPlatformStateViewModelFactory platformStateViewModelFactory)
		{
			this.platformStateViewModel = platformStateViewModelFactory.Create(DevicePlatform.iOS);
		}
	}
}
