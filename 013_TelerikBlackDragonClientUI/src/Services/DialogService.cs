/*
 * Hosts IDialog views in WPF windows and tracks the open ones. Each show path creates a window
 * with the dialog as its Content, wires its load, closing and closed handlers, and picks an owner
 * from the owner ID. GetDialogWindow then records the window in openWindows and calls OnOpening
 * before the window is shown modelessly, modally through ModalWindowHelper, or awaitably through a
 * TaskCompletionSource kept in the window's Tag. A dialog's window is found again by walking up
 * from the dialog to its parent Window. Closing runs from the dialog's Closed event to the window,
 * whose Closed handler drops it from the list and reports back to the dialog.
 */
namespace Telerik.BlackDragon.Client.UI.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;

    using Telerik.BlackDragon.Common;
    using Telerik.Windows.Controls;

    [Export(typeof(IDialogService))]
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Kept in show order, because GetDialogWindow appends to it and OnWindowClosed removes
        /// from it. The TopMost owner lookup relies on this order.
        /// </summary>
        private readonly ICollection<Window> openWindows;

        public DialogService()
        {
            this.openWindows = new List<Window>();
        }

        [Import]
        public IModalWindowHelper ModalWindowHelper { get; set; }

        public IEnumerable<IDialog> OpenDialogs
        {
            get
            {
                return this.openWindows.Select(window => window.Content).OfType<IDialog>();
            }
        }

        public bool IsOpen(IDialog dialog)
        {
            var dialogWindow = GetDialogWindowCore(dialog);

            // Both conditions are needed: a window can be found from the dialog after
            // OnWindowClosed has already removed it from the list.
            return dialogWindow != null && this.openWindows.Contains(dialogWindow);
        }

        public void Show(IDialog dialog, string ownerID)
        {
            // An existing window is only brought to front, so a dialog already being shown gets no
            // second window.
            var dialogWindow = GetDialogWindowCore(dialog);
            if (dialogWindow != null)
            {
                dialogWindow.Activate();
                return;
            }

            this.CreateAndPrepareWindow(dialog, ownerID);

            this.ShowDialogWindow(dialog, w => w.Show());
        }

        public bool? ShowDialog(IDialog dialog, string ownerID)
        {
            dialog.IsModal = true;

            this.CreateAndPrepareWindow(dialog, ownerID);

            return this.ShowDialogWindow(dialog);
        }

        public Task<bool?> ShowDialogAsync(IDialog dialog, string ownerID)
        {
            var dialogWindow = GetDialogWindowCore(dialog);
            if (dialogWindow != null)
            {
                dialogWindow.Activate();

                // A repeated call for the same dialog shares the existing task, if any, rather than
                // starting a new one.
                var existingSource = GetTaskCompletionSource(dialogWindow);
                if (existingSource == null)
                {
                    existingSource = new TaskCompletionSource<bool?>();
                    SetTaskCompletionSource(dialogWindow, existingSource);
                }

                return existingSource.Task;
            }

            // Set only for a new window: a window already shown by Show is not modal, and setting
            // its DialogResult on close would throw.
            dialog.IsModal = true;

            this.CreateAndPrepareWindow(dialog, ownerID);

            var taskCompletionSource = new TaskCompletionSource<bool?>();
            // The source is stored in the window's Tag before showing, so it is already there when
            // the dialog closes.
            SetTaskCompletionSource(GetDialogWindowCore(dialog), taskCompletionSource);

            // ModalWindowHelper's return value is ignored here; the awaited result arrives through
            // the stored source in OnDialogClosed.
            this.ShowDialogWindow(dialog, w => ModalWindowHelper.Show(w));

            return taskCompletionSource.Task;
        }

        private void CreateAndPrepareWindow(IDialog dialog, string ownerID)
        {
            var window = new Window
                         {
                             Content = dialog
                         };

            window.Loaded += OnWindowLoaded;
            window.Closed += this.OnWindowClosed;
            window.Closing += this.OnWindowClosing;

            dialog.Closed += OnDialogClosed;

            this.SetWindowOwner(window, ownerID);
        }

        private void SetWindowOwner(Window window, string ownerID)
        {
            if (ownerID.EqualsOrdinalIgnoreCase("MainWindow"))
            {
                window.Owner = Application.Current.MainWindow;
                return;
            }

            if (ownerID.EqualsOrdinalIgnoreCase("TopMost"))
            {
                // LastOrDefault gives the most recently shown window, and falls back to the main
                // window when none is open.
                window.Owner = this.openWindows.LastOrDefault() ?? Application.Current.MainWindow;
                return;
            }

            if (ownerID.EqualsOrdinalIgnoreCase("None"))
            {
                return;
            }

            // Any other ID is matched case-insensitively against the IDs of open dialogs; for
            // example, "settings" matches a dialog with ID "Settings". Without a match, the main
            // window becomes the owner.
            var owner = Application.Current.MainWindow;
            foreach (var openWindow in this.openWindows)
            {
                var dialog = openWindow.Content as IDialog;
                if (dialog != null && dialog.ID.EqualsOrdinalIgnoreCase(ownerID))
                {
                    owner = openWindow;
                    break;
                }
            }

            window.Owner = owner;
        }

        private void ShowDialogWindow(IDialog dialog, Action<Window> shower)
        {
            var dialogWindow = this.GetDialogWindow(dialog);

            shower(dialogWindow);
        }

        private bool? ShowDialogWindow(IDialog dialog)
        {
            var dialogWindow = this.GetDialogWindow(dialog);

            return this.ModalWindowHelper.Show(dialogWindow);
        }

        private Window GetDialogWindow(IDialog dialog)
        {
            var dialogWindow = GetDialogWindowCore(dialog);

            this.openWindows.Add(dialogWindow);

            dialog.OnOpening(EventArgs.Empty);

            return dialogWindow;
        }

        private static void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            var window = sender as Window;
            if (window != null)
            {
                // The handler detaches itself, so focus is given to the dialog only on the
                // window's first load.
                window.Loaded -= OnWindowLoaded;

                var dialog = window.Content as IDialog;
                if (dialog != null)
                {
                    dialog.Focus();
                }
            }
        }

        private static void OnDialogClosed(object sender, EventArgs<bool?> args)
        {
            var dialog = sender as IDialog;
            if (dialog == null)
            {
                return;
            }

            // Detached before Close, so that if the dialog raises Closed again from
            // OnWindowClosed's call to OnClosed, this handler is not re-entered.
            dialog.Closed -= OnDialogClosed;

            var dialogWindow = GetDialogWindowCore(dialog);
            if (dialogWindow == null)
            {
                return;
            }

            // Only modal windows that are still visible get a DialogResult; windows opened with
            // Show keep IsModal false and skip this.
            if (dialog.IsModal && dialogWindow.IsVisible)
            {
                dialogWindow.DialogResult = args.Value;
            }

            dialogWindow.Close();

            // Detaching the dialog means GetDialogWindowCore no longer finds this window for it,
            // so a later show creates a fresh window.
            dialogWindow.Content = null;

            var taskCompletionSource = GetTaskCompletionSource(dialogWindow);
            if (taskCompletionSource != null)
            {
                // The Tag is cleared before SetResult, so continuations that run inline see no
                // stale source on the window.
                SetTaskCompletionSource(dialogWindow, null);

                taskCompletionSource.SetResult(args.Value);
            }
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            var window = sender as Window;
            if (window != null)
            {
                var dialog = window.Content as IDialog;
                if (dialog != null)
                {
                    dialog.OnClosing(e);
                }
            }
        }

        private void OnWindowClosed(object sender, EventArgs args)
        {
            var window = sender as Window;
            if (window != null)
            {
                var dialog = window.Content as IDialog;

                window.Closed -= this.OnWindowClosed;
                window.Closing -= this.OnWindowClosing;

                window.Owner = null;

                this.openWindows.Remove(window);

                if (dialog != null)
                {
                    // Only a true result is passed on. For example, DialogResult true gives true,
                    // while false or unset gives null.
                    dialog.OnClosed(new EventArgs<bool?>(window.DialogResult.GetValueOrDefault() ? window.DialogResult : null));
                }
            }
        }

        private static Window GetDialogWindowCore(IDialog dialog)
        {
            // The cast requires the dialog to be a DependencyObject. The result is null when the
            // dialog is not inside a window.
            return ((DependencyObject)dialog).ParentOfType<Window>();
        }

        private static TaskCompletionSource<bool?> GetTaskCompletionSource(Window window)
        {
            // Null when the Tag holds no source or holds something else.
            return window.Tag as TaskCompletionSource<bool?>;
        }

        private static void SetTaskCompletionSource(Window window, TaskCompletionSource<bool?> taskCompletionSource)
        {
            window.Tag = taskCompletionSource;
        }
    }
}
