using System.Windows.Controls;

namespace Telerik.SelnoRex.CryptographicIdentityStore.CertificationManagement.Views
{
    /// <summary>
    /// Interaction logic for DistinguishedNameView.xaml
    /// </summary>
    public partial class DistinguishedNameView : UserControl
    {
        /// <summary>
        /// The control holds no logic beyond loading its XAML layout.
        /// </summary>
        public DistinguishedNameView()
        {
            InitializeComponent();
        }
    }
}
