/*
 * A property page identified to COM by the Guid constant, hosting the WP8 property page view
 * through its generic base class and reporting a fixed display name.
 */
using System.Runtime.InteropServices;

using Telerik.BlackDragon.Client.Mobile.ProjectProperties;
using Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views;

namespace Telerik.SelnoRex.Mobile.ProjectProperties
{
    /// <summary>
    /// WP8 Property page.
    /// </summary>
    [Guid(Guid)]
    public class WP8PropertyPage : MobileProjectPropertyPageBase<WP8PropertyPageView>
    {
        /// <summary>
        /// The GUID.
        /// </summary>
        public const string Guid = "AD6630B5-9D82-42B5-9151-8708BE650697";

        /// <inheritdoc />
        public override string Name
        {
            get { return "Windows Phone"; }
        }
    }
}
