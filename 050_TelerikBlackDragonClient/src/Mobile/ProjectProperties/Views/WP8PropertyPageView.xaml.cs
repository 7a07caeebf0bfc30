using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client.Mobile.Core.UI.Views;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views
{
    /// <summary>
    /// Interaction logic for WP8PropertyPageView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class WP8PropertyPageView : PropertyPageViewBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WP8PropertyPageView" /> class.
        /// </summary>
        public WP8PropertyPageView()
        {
            // Exported by type with NonShared, so each import gets a new view rather than a shared
            // one.
            this.InitializeComponent();
        }
    }
}
