/*
 * Interface for a native emulator wizard item that adds a submit command and a readiness flag to a
 * platform item view model.
 */
using System.ComponentModel;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Client.UI.Commands;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.NativeEmulatorsWizard
{
    public interface IPlatformNativeEmulatorViewModelItem : IPlatformItemViewModel, INotifyPropertyChanged
    {
        DelegateCommand SubmitCommand
        {
            get;
        }

        bool ReadyToSubmit
        {
            get;
        }
    }
}
