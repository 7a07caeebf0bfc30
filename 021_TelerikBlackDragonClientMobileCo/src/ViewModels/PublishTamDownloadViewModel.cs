/*
 * Download page for app store publishing that accepts apk or ipa packages. On construction it
 * builds the service URI for the current tenant, and on navigation it applies the build result
 * through the base class.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Services;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
	[Export]
	public class PublishTamDownloadViewModel : DownloadViewModelBase
	{
		const string TamServicePath = "TamServicePath";

		public string TamServiceUri { get; private set; }

		protected override FileTypeFilter PackageFileType
		{
			get
			{
				return this.apkAndIpaFileTypeFilter;
			}
		}

		[ImportingConstructor]
		public PublishTamDownloadViewModel(IApplicationResourcesProvider applicationResourcesProvider,
			IConfigurationService configurationService,
			IAuthenticationService authenticationService)
		{
			var serverAddress = configurationService.GeneralSection.ServerAddress;
			// If the configured server address is not absolute, this throws and the view model
			// cannot be created.
			var serverUri = new Uri(serverAddress, UriKind.Absolute);

			var tenantId = authenticationService.User.Tenant.Id;

			var servicePath = (string) applicationResourcesProvider.Resources[TamServicePath];
			// The resource is a format string whose {0} becomes the tenant id. For example,
			// "a/{0}" with tenant id 7 gives "a/7", which the next line resolves against the
			// server URI.
			var formattedServicePath = string.Format(servicePath, tenantId);

			var tamServiceUri = new Uri(serverUri, formattedServicePath);
			this.TamServiceUri = tamServiceUri.AbsoluteUri;
		}

		protected override void OnNavigating(object data)
		{
			base.OnNavigating(data);

			this.SetBuildResults(data);
		}
	}
}
