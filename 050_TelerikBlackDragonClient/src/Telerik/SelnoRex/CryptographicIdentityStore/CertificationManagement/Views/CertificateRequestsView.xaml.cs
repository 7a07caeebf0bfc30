using Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.SelnoRex.CryptographicIdentityStore.CertificationManagement.Views
{
    /// <summary>
    /// Interaction logic for CertificateRequestsView.xaml
    /// </summary>
    public partial class CertificateRequestsView : UserControl
    {
        /// <summary>
        /// The getter uses "as", so it returns null while the property is still unset.
        /// </summary>
        public CertificateRequestsViewModel ViewModel
        {
            // The type given to Register makes SetValue reject values that are not
            // CertificateRequestsViewModel.
            get { return GetValue(ViewModelProperty) as CertificateRequestsViewModel; }
            set { this.SetValue(ViewModelProperty, value); }
        }
 
        // Using a DependencyProperty as the backing store for ViewModelProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(CertificateRequestsViewModel), typeof(CertificateRequestsView), new PropertyMetadata(null));
        
        public CertificateRequestsView()
        {
            this.InitializeComponent();
        }
    }
}
