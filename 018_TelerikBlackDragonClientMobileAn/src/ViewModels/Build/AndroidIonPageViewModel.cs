/*
 * Supplies the Android platform to the shared ion build-wizard page base; all other behaviour
 * comes from IonPageViewModelBase, and each import gets a new NonShared instance.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels.Build
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Common.Data.MobileService;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AndroidIonPageViewModel : IonPageViewModelBase
    {
        public override DevicePlatform Platform
        {
            get { return DevicePlatform.Android; }
        }
    }
}
