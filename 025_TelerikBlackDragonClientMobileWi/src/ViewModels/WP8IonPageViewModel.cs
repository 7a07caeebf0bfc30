namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Common.Data.MobileService;

    /// <summary>
    /// Supplies the companion-app page with Windows Phone as its platform. Everything else is
    /// inherited from IonPageViewModelBase.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WP8IonPageViewModel : IonPageViewModelBase
    {
        public override DevicePlatform Platform
        {
            get { return DevicePlatform.WP8; }
        }
    }
}
