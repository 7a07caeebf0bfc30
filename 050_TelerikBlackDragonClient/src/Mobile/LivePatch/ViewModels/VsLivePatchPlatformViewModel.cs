/*
 * Visual Studio variant of the LivePatch platform view model, created anew for each import. When
 * the LivePatch plugin is enabled, it saves unsaved files before running the base handling.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.LivePatch;

namespace Telerik.BlackDragon.Client.Mobile.LivePatch.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class VsLivePatchPlatformViewModel : LivePatchPlatformViewModel, IPartImportsSatisfiedNotification
    {
        protected override void OnLivePatchPluginEnabled()
        {
            Utilities.SaveDirtyFiles();
            base.OnLivePatchPluginEnabled();
        }
    }
}
