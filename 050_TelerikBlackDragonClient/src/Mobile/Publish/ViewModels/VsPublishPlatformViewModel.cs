/*
 * A non-shared MEF export, so each import gets its own instance, of the publish platform view
 * model. It saves every unsaved file in Visual Studio before letting the base class handle a
 * navigation request.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;

namespace Telerik.BlackDragon.Client.Mobile.Publish.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public sealed class VsPublishPlatformViewModel : PublishPlatformViewModel
    {
        protected override void OnNavigationRequested()
        {
            // Saving runs before the base handler, so whatever the base does on navigation sees
            // the files as saved.
            Microsoft.VisualStudioTools.Project.Utilities.SaveDirtyFiles();
            base.OnNavigationRequested();
        }
    }
}
