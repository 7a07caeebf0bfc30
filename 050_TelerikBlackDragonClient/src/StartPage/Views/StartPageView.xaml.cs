using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.StartPage.Views
{
    /// <summary>
    /// Interaction logic for StartPageView.xaml
    /// </summary>
    public partial class StartPageView : UserControl
    {
        /// <summary>
        /// Code-behind only; the XAML holds a single named grid for page content.
        /// </summary>
        public StartPageView()
        {
            InitializeComponent();
        }
    }
}
