using Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.SelnoRex.CryptographicIdentityStore.CertificationManagement.Views
{
    /// <summary>
    /// Interaction logic for CryptographicIdentityView.xaml
    /// </summary>
    public partial class CryptographicIdentityView : UserControl
    {
        
        /// <summary>
        /// The getter uses "as", so it returns null while unset. Register rejects other types.
        /// </summary>
        public CryptographicIdentityViewModelBase ViewModel
        {
            get { return GetValue(ViewModelProperty) as CryptographicIdentityViewModelBase; }
            set { this.SetValue(ViewModelProperty, value); }
        }
 
        // Using a DependencyProperty as the backing store for ViewModelProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(CryptographicIdentityViewModelBase), typeof(CryptographicIdentityView), new PropertyMetadata(null));

        public CryptographicIdentityView()
        {
            this.InitializeComponent();
        }
    }
}
