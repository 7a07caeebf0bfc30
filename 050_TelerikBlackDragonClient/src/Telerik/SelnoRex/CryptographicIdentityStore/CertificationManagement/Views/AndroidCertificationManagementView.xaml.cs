/*
 * Code-behind for the Android identity management settings page; MEF makes a new instance per
 * request and injects its view model, which the property keeps in the base ViewModel.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.SelnoRex.CryptographicIdentityStore.CertificationManagement.Views
{

  [Export]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public partial class AndroidCertificationManagementView : ConfigurationPageViewBase
  {
    [Import]
    public AndroidCertificationManagementViewModel AndroidCertificationManagementViewModel
    {
      // Yields null if the base ViewModel holds some other type.
      get { return ViewModel as AndroidCertificationManagementViewModel; }
      set { ViewModel = value; }
    }
    
    public AndroidCertificationManagementView()
    {
      InitializeComponent();
    }
  }
}
