/*
 * Code-behind for the General page's view; MEF exports it as non-shared, so each import receives a
 * new instance.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Views;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views
{
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class GeneralPropertyPageView : PropertyPageViewBase
    {
        public GeneralPropertyPageView()
        {
            this.InitializeComponent();
        }
    }
}
