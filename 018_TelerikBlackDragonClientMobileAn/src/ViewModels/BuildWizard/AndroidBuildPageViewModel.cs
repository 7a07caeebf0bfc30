/*
 * Build wizard page for Android. It fixes the platform to Android and offers the apk filter for
 * package files. Each time the page is navigated to, it starts building the QR code once the base
 * navigation logic has run.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels.BuildWizard
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class AndroidBuildPageViewModel : BuildPageViewModelBase
    {
        protected override DevicePlatform Platform
        {
            get { return DevicePlatform.Android; }
        }

        protected override FileTypeFilter PackageFileType
        {
            get { return this.apkFileTypeFilter; }
        }

        protected override void OnNavigating(object data)
        {
            base.OnNavigating(data);
            this.BuildAndSetQRCodeAsync();
        }
    }
}
