/*
 * Exports the private app store entry of the publish wizard. It is a non-shared part placed before
 * the Android item, gated by the "appmanager" feature and limited to the project type identifiers
 * listed. Its child items are the parts exported under "PublishWizardTamSubItem".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish
{
	[WizardPlatformViewModelExportAttribute("PublishPageItem", "PublishWizardTamItem", new[]
	{ "Telerik AppManager by Northwind Software lets you create and manage your own private app store for distributing apps to testers and end users. You can manage app records (including descriptions and screenshots), upload and update with new versions, and create and manage distribution groups to customize who may securely access your apps." },
	Before = "PublishWizardAndroidItem",
	FeatureIdentifier = "appmanager",
	Name = "AppManager",
	Description = "Build your app for the selected platform and publish it in your private app store.",
	ImageName = "tam-icon")]
	[Project.ProjectType(new[] { "070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6" })]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class TamPublishViewModel : PlatformItemViewModelBase
	{
		[Import]
		public ITamService TamService { get; set; }

		[ImportMany("PublishWizardTamSubItem", typeof(IPlatformItemViewModel))]
		public override ICollection<Lazy<IPlatformItemViewModel, IDictionary<string, object>>> Children
		{
			get
			{
				return this.children;
			}
		}

		// The status is the account status from the service. Any exception from the service
		// reaches the caller.
		public override async Task<FeatureStatus> GetStatusAsync()
		{
			var status = await this.TamService.GetAccountStatus();
			return status;
		}
	}
}
