using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.StartPage.Views
{
    /// <summary>
    /// Interaction logic for StatusView.xaml
    /// </summary>
    public partial class StatusView : UserControl
    {
        /// <summary>
        /// Code-behind only; no logic beyond loading its XAML.
        /// </summary>
        public StatusView()
        {
            InitializeComponent();
        }
    }
}
