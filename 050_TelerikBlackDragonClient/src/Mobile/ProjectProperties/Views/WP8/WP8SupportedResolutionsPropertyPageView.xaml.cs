using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.WP8
{
    /// <summary>
    /// Interaction logic for WP8SupportedResolutionsPropertyPageView.xaml
    /// </summary>
    public partial class WP8SupportedResolutionsPropertyPageView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WP8SupportedResolutionsPropertyPageView" /> class.
        /// </summary>
        public WP8SupportedResolutionsPropertyPageView()
        {
            // A plain UserControl with no export, so MEF does not discover it and it must be
            // created directly.
            this.InitializeComponent();
        }
    }
}
