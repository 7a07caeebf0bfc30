using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Publish
{
    /// <summary>
    /// The download step of Windows Phone Store publishing: the built package is saved as a xap.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PublishWP8DownloadViewModel : DownloadViewModelBase
    {
        protected override FileTypeFilter PackageFileType
        {
            get { return this.xapFileTypeFilter; }
        }

        protected override void OnNavigating(object data)
        {
            base.OnNavigating(data);
            this.SetBuildResults(data);
        }
    }
}
