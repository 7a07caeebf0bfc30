/*
 * Handles the download step after an Android publish build. It fixes the package file type to the
 * APK filter, and on navigation it lets the base run first, then passes the incoming data to
 * SetBuildResults.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels.Publish
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Client.Services;

    [Export]
    public class PublishAndroidDownloadViewModel : DownloadViewModelBase
    {
        protected override FileTypeFilter PackageFileType
        {
            get { return apkFileTypeFilter; }
        }

        protected override void OnNavigating(object data)
        {
            base.OnNavigating(data);
            this.SetBuildResults(data);
        }
    }
}
