using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client.Mobile.Core.UI.Views;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.Android
{
    /// <summary>
    /// The page for adding application specific images.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [AssetsPageExport("AndroidAssetsPage", Text = "Android", After = "iOSAssetsPage")]
    public partial class AndroidImagesPropertyPageView : AssetsPropertyPageViewBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AndroidImagesPropertyPageView" /> class.
        /// </summary>
        public AndroidImagesPropertyPageView()
        {
            // Exported as a tab ordered after the iOS tab. NonShared means each importer gets its
            // own instance, so no view state carries over between editors.
            this.InitializeComponent();
        }
    }
}
