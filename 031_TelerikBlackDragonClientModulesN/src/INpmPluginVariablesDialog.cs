/*
 * Declares a dialog contract that extends IDialog and is set up from one dependency view model.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels;

namespace Telerik.BlackDragon.Client.Modules.NativeScript
{
    public interface INpmPluginVariablesDialog : IDialog
    {
        void Initialize(IDependencyViewModel viewModel);
    }
}
