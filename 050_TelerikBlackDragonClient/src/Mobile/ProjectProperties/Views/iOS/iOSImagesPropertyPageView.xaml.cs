using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client.Mobile.Core.UI.Views;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.iOS
{
    /// <summary>
    /// The page for adding application specific images.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6")]
    [AssetsPageExport("iOSAssetsPage", Text = "iOS", Before = "AndroidAssetsPage")]
    public partial class iOSImagesPropertyPageView : AssetsPropertyPageViewBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="iOSImagesPropertyPageView" /> class.
        /// </summary>
        public iOSImagesPropertyPageView()
        {
            // Ordered before the Android tab. Its ProjectType attribute lists a second GUID that
            // the Windows Phone page omits.
            this.InitializeComponent();
        }
    }
}
