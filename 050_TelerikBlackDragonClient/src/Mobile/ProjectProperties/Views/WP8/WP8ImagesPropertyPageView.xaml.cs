using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client.Mobile.Core.UI.Views;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.WP8
{
    /// <summary>
    /// The page for adding application specific images.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    [AssetsPageExport("WP8AssetsPage", Text = "Windows Phone", After = "AndroidAssetsPage")]
    public partial class WP8ImagesPropertyPageView : AssetsPropertyPageViewBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WP8ImagesPropertyPageView" /> class.
        /// </summary>
        public WP8ImagesPropertyPageView()
        {
            // Placed after the Android tab and exported NonShared. It lists only the first of the
            // iOS page's project-type GUIDs.
            this.InitializeComponent();
        }
    }
}
