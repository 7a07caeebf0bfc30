/*
 * Shows Windows Forms message boxes for MessageBoxData and reports the answer as a task. Button
 * and image values are translated through static tables, and the box is shown through a callback
 * posted to the imported SynchronizationContext. The box's DialogResult is mapped back to a
 * MessageBoxResult, which completes the task, and an exception while showing faults the task
 * instead. When an information URL is present, a helper form reparented under the WPF owner
 * becomes the owner, so the help overload of MessageBox.Show can be used.
 */
namespace Telerik.BlackDragon.Client.Services
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Telerik.BlackDragon.Client.Core;
    using Telerik.BlackDragon.Client.WindowInterop;

    [Export(typeof(IMessageBoxHelper))]
    internal sealed class MessageBoxHelper : IMessageBoxHelper
    {
        /// <summary>
        /// Zero means that no MessageBoxOptions flags are set.
        /// </summary>
        private const MessageBoxOptions DefaultMessageBoxOptions = 0;

        [Import]
        internal SynchronizationContext SynchronizationContext { get; set; }

        /// <summary>
        /// Several images map to the same icon: Cancel shares Error, Hand shares Warning, and the
        /// product's own notices (BlackDragon, Extensions) share Information.
        /// </summary>
        private static readonly IDictionary<NotificationImage, MessageBoxIcon> dialogImages = new Dictionary<NotificationImage, MessageBoxIcon>
        {
            { NotificationImage.Information, MessageBoxIcon.Information },
            { NotificationImage.Error, MessageBoxIcon.Error },
            { NotificationImage.Warning, MessageBoxIcon.Warning },
            { NotificationImage.Exclamation, MessageBoxIcon.Exclamation },
            { NotificationImage.Stop, MessageBoxIcon.Stop },
            { NotificationImage.Asterisk, MessageBoxIcon.Asterisk },
            { NotificationImage.None, MessageBoxIcon.None },
            { NotificationImage.Question, MessageBoxIcon.Question },
            { NotificationImage.Cancel, MessageBoxIcon.Error },
            { NotificationImage.Hand, MessageBoxIcon.Warning  },
            { NotificationImage.BlackDragon, MessageBoxIcon.Information },
            { NotificationImage.Extensions, MessageBoxIcon.Information },
        };

        /// <summary>
        /// Only these four button sets are supported, so dialogResults below needs only the answers
        /// they can produce.
        /// </summary>
        private static readonly IDictionary<MessageBoxButton, MessageBoxButtons> dialogButtons = new Dictionary<MessageBoxButton, MessageBoxButtons>
        {
            { MessageBoxButton.OK, MessageBoxButtons.OK },
            { MessageBoxButton.OKCancel, MessageBoxButtons.OKCancel },
            { MessageBoxButton.YesNo, MessageBoxButtons.YesNo },
            { MessageBoxButton.YesNoCancel, MessageBoxButtons.YesNoCancel },
        };

        private static readonly IDictionary<DialogResult, MessageBoxResult> dialogResults = new Dictionary<DialogResult, MessageBoxResult>
        {
            { DialogResult.None, MessageBoxResult.None },
            { DialogResult.OK, MessageBoxResult.OK },
            { DialogResult.Cancel, MessageBoxResult.Cancel },
            { DialogResult.Yes, MessageBoxResult.Yes },
            { DialogResult.No, MessageBoxResult.No },
        };

        [DllImport("User32", ExactSpelling = true, CharSet = CharSet.Auto)]
        private static extern System.IntPtr SetParent(System.IntPtr hWnd, System.IntPtr hWndParent);

        private class MessageBoxOwner : Form
        {
        }

        public Task<MessageBoxResult> Show(MessageBoxData messageBoxData)
        {
            // These lookups run on the caller's thread before anything is posted. An unmapped
            // button or image therefore throws KeyNotFoundException directly instead of faulting
            // the task.
            var buttons = dialogButtons[messageBoxData.Button];
            var icon = dialogImages[messageBoxData.Image];

            // The task completes only after the posted callback runs. Blocking synchronously on it
            // from that same context would keep it from ever finishing.
            var completionSource = new TaskCompletionSource<MessageBoxResult>();
            SynchronizationContext.Post(() =>
            {
                try
                {
                    // A WPF Window owner is used as given. Any other owner, or none, falls back to
                    // the application's main window.
                    var wpfWindow = messageBoxData.Owner as System.Windows.Window ?? System.Windows.Application.Current.MainWindow;
                    var result = this.ShowMessageBox(wpfWindow, messageBoxData, buttons, icon);
                    var messageBoxResult = dialogResults[result];
                    completionSource.SetResult(messageBoxResult);
                }
                catch (System.Exception ex)
                {
                    completionSource.SetException(ex);
                }
            });

            return completionSource.Task;
        }

        private DialogResult ShowMessageBox(System.Windows.Window owner, MessageBoxData messageBoxData, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            var win32Owner = new Wpf32Window(owner);

            // A null or empty URL takes the plain path. For example, Message "Saved" with URL ""
            // shows a simple box owned by the WPF window.
            if (string.IsNullOrEmpty(messageBoxData.InformationUrl))
            {
                return MessageBox.Show(win32Owner, messageBoxData.Message, messageBoxData.Caption, buttons, icon);
            }

            var dummyOwner = new MessageBoxOwner();
            // Places the helper form's window beneath the owner's handle, so the box stays
            // associated with the WPF window.
            SetParent(dummyOwner.Handle, win32Owner.Handle);

            return MessageBox.Show(dummyOwner, messageBoxData.Message, messageBoxData.Caption, buttons, icon, MessageBoxDefaultButton.Button1, DefaultMessageBoxOptions, messageBoxData.InformationUrl);
        }
    }
}
