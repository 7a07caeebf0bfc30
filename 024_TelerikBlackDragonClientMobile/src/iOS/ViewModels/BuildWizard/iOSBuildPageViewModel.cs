/*
 * Supplies the iOS details for the build wizard's build page: the platform, an itms-services
 * download link prefix, the package file filter and the "manifest" package type. On navigation, it
 * reads and removes the ProvisionType entry from the build request properties. The QR code is
 * shown only when that value parses to a ProvisionType supporting over-the-air installation, and
 * building the QR code is then started.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Client.ServerClient;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.BuildWizard
{
	[Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class iOSBuildPageViewModel : BuildPageViewModelBase
    {
        private bool shouldShowQRCode;
		public override bool ShouldShowQRCode
		{
			get
			{
                return this.shouldShowQRCode;
			}
		}

		protected override DevicePlatform Platform
		{
			get
			{
				return DevicePlatform.iOS;
			}
		}

		protected override string PlatformSpecificPath
		{
			get
			{
				// The "&amp;" is kept encoded, so the ampersand appears escaped wherever this
				// string is used.
				return "itms-services://?action=download-manifest&amp;url=";
			}
		}

		protected override FileTypeFilter PackageFileType
		{
			get
			{
				return ipaFileTypeFilter;
			}
		}

		protected override string MobilePackageType
		{
			get
			{
				return "manifest";
			}
		}

        /// <summary>
        /// The public property has no setter, so this private setter raises change notification for
        /// ShouldShowQRCode, and only when the value actually changes.
        /// </summary>
        private bool ShouldShowQRCodeInternal
        {
            set
            {
                if (this.shouldShowQRCode != value)
                {
                    this.shouldShowQRCode = value;
                    this.RaisePropertyChanged(() => this.ShouldShowQRCode);
                }
            }
        }

        protected override void OnNavigating(object data)
        {
            base.OnNavigating(data);

            this.ShouldShowQRCodeInternal = this.IsOverTheAirInstallationSupported();
            // Started after the flag is set and not awaited, so navigation does not wait for the
            // QR code.
            this.BuildAndSetQRCodeAsync();
        }

        private bool IsOverTheAirInstallationSupported()
        {
            string provisionType;
            if (this.BuildRequestData.Properties.TryGetValue("ProvisionType", out provisionType))
            {
                // Because the key is removed, a second navigation with the same BuildRequestData
                // finds no type and hides the QR code.
                this.BuildRequestData.Properties.Remove("ProvisionType");
                ProvisionType type;
                // A value that does not parse as a ProvisionType falls through to false, as does a
                // missing key.
                if (Enum.TryParse(provisionType, out type))
                {
                    return type.IsOverTheAirInstallationSupported();
                }
            }
            return false;
        }
    }
}
