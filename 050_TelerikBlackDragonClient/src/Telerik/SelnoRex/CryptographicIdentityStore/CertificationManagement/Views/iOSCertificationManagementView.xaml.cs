/*
 * A configuration page view exported as a new instance for each import. Composition supplies its
 * view model through a typed import property, which stores into the base ViewModel and reads back
 * from it.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.SelnoRex.CryptographicIdentityStore.CertificationManagement.Views
{
    /// <summary>
    /// Interaction logic for iOSCertificationManagementView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class iOSCertificationManagementView : ConfigurationPageViewBase
    {
        [Import]
        public iOSCertificationManagementViewModel iOSCertificationManagementViewModel { 
            // The as cast returns null instead of throwing if ViewModel holds another type.
            get { return ViewModel as iOSCertificationManagementViewModel; }
            set { ViewModel = value;} 
        }
        public iOSCertificationManagementView()
        {
            InitializeComponent();
        }
    }
}
