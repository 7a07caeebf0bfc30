/*
 * Property page tagged with a fixed GUID through the Guid constant, which the base class pairs
 * with iOSPropertyPageView as its view, and shown under the name iOS.
 */
namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties
{
    using System.Runtime.InteropServices;
    using Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.iOS;

    [Guid(iOSPropertyPage.Guid)]
    public class iOSPropertyPage : MobileProjectPropertyPageBase<iOSPropertyPageView>
    {
        public const string Guid = "6966E7D3-C113-4A55-AF93-5C3CFFEFD857";

        public override string Name
        {
            get { return "iOS"; }
        }
    }
}
