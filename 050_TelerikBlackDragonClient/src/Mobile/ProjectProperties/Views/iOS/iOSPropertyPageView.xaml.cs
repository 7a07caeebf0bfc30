/*
 * Code-behind for the iOS property page view, exported with NonShared policy so each import builds
 * a new instance; iOSPropertyPage passes this type to its base class as the view.
 */
namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.iOS
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.Views;

    /// <summary>
    /// Interaction logic for iOSPropertyPageView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class iOSPropertyPageView : PropertyPageViewBase
    {
        public iOSPropertyPageView()
        {
            this.InitializeComponent();
        }
    }
}
