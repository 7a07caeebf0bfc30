using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.StartPage.Views
{
    /// <summary>
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : UserControl
    {
        /// <summary>
        /// Code-behind only; the XAML shows the signed-in account or a sign-in link.
        /// </summary>
        public LoginView()
        {
            InitializeComponent();
        }
    }
}
