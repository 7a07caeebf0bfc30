/*
 * Code-behind for the Plugins property page view. The NonShared export gives each page its own
 * instance, and its content comes from the XAML.
 */
namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.Views;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PluginsPropertyPageView : PropertyPageViewBase
    {
        public PluginsPropertyPageView()
        {
            this.InitializeComponent();
        }
    }
}
