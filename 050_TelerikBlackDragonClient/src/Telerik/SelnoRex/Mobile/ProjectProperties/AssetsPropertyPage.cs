using System.Runtime.InteropServices;
using Telerik.BlackDragon.Client.Mobile.ProjectProperties;
using Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views;

namespace Telerik.SelnoRex.Mobile.ProjectProperties
{
    /// <summary>
    /// Defines the "Assets" project property page, identified by a fixed COM GUID and shown through
    /// AssetsPropertyPageView.
    /// </summary>
    [Guid(Guid)]
    public class AssetsPropertyPage : MobileProjectPropertyPageBase<AssetsPropertyPageView>
    {
        public const string Guid = "CA389BAD-2CB6-41AE-9838-72F166575371";
        public override string Name => "Assets";
    }
}
