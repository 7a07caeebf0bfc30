/*
 * MEF-exported settings page view that loads its XAML and receives a MobileViewModel by import.
 * NonShared creation gives each importer its own view.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.iOS.Settings;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.SelnoRex.iOS.Views
{
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class MobileView : ConfigurationPageViewBase
    {
        [Import]
        public MobileViewModel MobileViewModel
        {
            // Kept in the base ViewModel; the getter returns null if that holds another type.
            get { return ViewModel as MobileViewModel; }
            set { ViewModel = value; }
        }

        public MobileView()
        {
            InitializeComponent();
        }
    }
}
