using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.StartPage.Views
{
    /// <summary>
    /// Interaction logic for CenterView.xaml
    /// </summary>
    public partial class CenterView : UserControl
    {
        /// <summary>
        /// Code-behind only; the XAML lays out title, topic and documentation link areas.
        /// </summary>
        public CenterView()
        {
            InitializeComponent();
        }
    }
}
