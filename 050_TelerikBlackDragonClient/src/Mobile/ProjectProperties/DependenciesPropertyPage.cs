/*
 * Defines the "Dependencies" project property page, identified by a fixed COM GUID and shown
 * through DependenciesPropertyPageView.
 */
using System.Runtime.InteropServices;
using Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties
{
    [Guid(Guid)]
    public class DependenciesPropertyPage : MobileProjectPropertyPageBase<DependenciesPropertyPageView>
    {
        public const string Guid = "3A24087F-6C80-4CA7-9314-520F13C6D476";
        public override string Name => "Dependencies";
    }
}
