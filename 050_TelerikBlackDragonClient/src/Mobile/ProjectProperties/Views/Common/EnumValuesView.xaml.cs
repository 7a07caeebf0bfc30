/*
 * A user control whose constructor only loads its XAML layout, with no further logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.Common
{
    public partial class EnumValuesView : UserControl
    {
        public EnumValuesView()
        {
            this.InitializeComponent();
        }
    }
}
