/*
 * Code-behind for a property page view that is exported for composition; NonShared creation gives
 * every import its own new instance, so no page state is shared.
 */
namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.Views;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class AndroidPropertyPageView : PropertyPageViewBase
    {
        public AndroidPropertyPageView()
        {
            this.InitializeComponent();
        }
    }
}
