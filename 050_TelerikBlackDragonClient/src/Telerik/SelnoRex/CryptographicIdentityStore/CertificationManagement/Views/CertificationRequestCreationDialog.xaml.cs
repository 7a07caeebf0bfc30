/*
 * A dialog exported as a new instance for each import, whose data context is the certificate
 * signing request view model. It closes itself when that view model reports a generated request or
 * when the cancel handler runs.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.CertificationManagement;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.SelnoRex.CryptographicIdentityStore.CertificationManagement.Views
{
    /// <summary>
    /// Interaction logic for CertificationRequestCreationDialog.xaml
    /// </summary>
    [Export(typeof(ICertificationRequestCreationDialog))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CertificationRequestCreationDialog : Dialog, ICertificationRequestCreationDialog
    {
        public new CertificationRequestCreationViewModel ViewModel
        {
            // The cast throws InvalidCastException if DataContext holds another type and yields
            // null if DataContext is null.
            get { return (CertificationRequestCreationViewModel)base.DataContext; }
        }

        public CertificationRequestCreationDialog()
        {
            InitializeComponent();
            // DataContext must already hold the view model after InitializeComponent, or this
            // subscription throws.
            ViewModel.CertificateSigningRequestGenerated += OnCertificateSigningRequestGenerated;
        }

        private void OnCertificateSigningRequestGenerated(object sender, System.EventArgs e)
        {
            Close();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
