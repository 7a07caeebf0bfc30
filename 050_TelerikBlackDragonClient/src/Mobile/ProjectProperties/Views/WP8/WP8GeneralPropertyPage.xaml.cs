/*
 * A plain property page user control: its constructor only loads the XAML layout, and the class
 * adds no properties, events or handlers.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.WP8
{
    /// <summary>
    /// Interaction logic for WP8GeneralPropertyPage.xaml
    /// </summary>
    public partial class WP8GeneralPropertyPage : UserControl
    {
        public WP8GeneralPropertyPage()
        {
            this.InitializeComponent();
        }
    }
}
