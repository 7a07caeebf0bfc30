namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties
{
    using System.Runtime.InteropServices;

    [Guid(PluginsPropertyPage.Guid)]
    public class PluginsPropertyPage : MobileProjectPropertyPageBase<Telerik.BlackDragon.Client.Mobile.ProjectProperties.Views.PluginsPropertyPageView>
    {
        /// <summary>
        /// Kept as a constant so the Guid attribute and any other references stay the same value.
        /// </summary>
        public const string Guid = "2EAFD8FD-2311-4776-B0F1-321C06C2FAFE";

        /// <summary>
        /// Gets the name of the configuration options
        /// </summary>
        /// <value>The name.</value>
        public override string Name => "Plugins";
    }
}
