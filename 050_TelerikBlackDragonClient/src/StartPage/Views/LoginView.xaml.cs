using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.StartPage.Views
{
    /// <summary>
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : UserControl
    {
        /// <summary>
        /// Code-behind only; the XAML holds an empty named grid for login content.
        /// </summary>
        public LoginView()
        {
            InitializeComponent();
        }
    }
}
