/*
 * Property page that hosts AndroidPropertyPageView through the shared base class, tagged with the
 * fixed GUID in its Guid constant and shown under the name Android.
 */
namespace Telerik.SelnoRex.Mobile.ProjectProperties
{
    using System.Runtime.InteropServices;
    using Telerik.BlackDragon.Client.Mobile.ProjectProperties;
    using Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views;

    [Guid(AndroidPropertyPage.Guid)]
    public class AndroidPropertyPage : MobileProjectPropertyPageBase<AndroidPropertyPageView>
    {
        public const string Guid = "360C14B9-46FD-4464-97EC-DC9DF8B64E53";
        
        public override string Name
        {
            get { return "Android"; }
        }
    }
}
