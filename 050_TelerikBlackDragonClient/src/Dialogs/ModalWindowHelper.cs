/*
 * Shows a WPF window modally, parented to its Owner's native handle or, when no Owner is set, to
 * the dialog owner handle from WindowHelper.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Internal.VisualStudio.PlatformUI;
using Telerik.BlackDragon.Client.UI.Services;

namespace Telerik.BlackDragon.Client.Dialogs
{
    [Export(typeof(IModalWindowHelper))]
    internal sealed class ModalWindowHelper : IModalWindowHelper
    {
        public bool? Show(Window modalWindow)
        {
            var owner = modalWindow.Owner;
            var ownerHandle = owner == null ? WindowHelper.GetDialogOwnerHandle() : new WindowInteropHelper(owner).Handle;
            var result = WindowHelper.ShowModal(modalWindow, ownerHandle);

            // A result of 0 maps to null, 1 to true and any other value to false.
            return result == 0 ? null : result == 1;
        }
    }
}
