using System;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Contains helper methods (extensions) for the <see cref="IDialogService"/> interface
    /// </summary>
    public static class DialogServiceExtensions
    {
        /// <summary>
        /// Opens the specified dialog
        /// </summary>
        public static void Show(this IDialogService dialogService, IDialog dialog)
        {
            // Modeless dialogs default to the "MainWindow" owner, while modal ones below default
            // to "TopMost".
            dialogService.Show(dialog, "MainWindow");
        }

        /// <summary>
        /// Opens a dialog of the specified type
        /// </summary>
        public static void Show<TDialog>(this IDialogService dialogService)
            where TDialog : IDialog
        {
            dialogService.Show<TDialog>("MainWindow");
        }

        /// <summary>
        /// Opens a dialog of the specified type
        /// </summary>
        public static void Show<TDialog>(this IDialogService dialogService, string ownerID)
             where TDialog : IDialog
        {
            // Null means no initializer; an existing open dialog of this type is reused as it is.
            dialogService.Show<TDialog>(null, ownerID);
        }

        /// <summary>
        /// Opens a dialog of the specified type
        /// </summary>
        public static void Show<TDialog>(this IDialogService dialogService, Action<TDialog> initializer)
            where TDialog : IDialog
        {
            dialogService.Show(initializer, "MainWindow");
        }

        /// <summary>
        /// Opens a dialog of the specified type
        /// </summary>
        public static void Show<TDialog>(this IDialogService dialogService, Action<TDialog> initializer, string ownerID)
            where TDialog : IDialog
        {
            // May return an already open dialog of this type rather than a new one, so Show can
            // target a dialog that is already displayed.
            var dialog = CreateDialog(dialogService, initializer);
            dialogService.Show(dialog, ownerID);
        }

        /// <summary>
        /// Opens the specified dialog in a modal state.
        /// </summary>
        public static bool? ShowDialog(this IDialogService dialogService, IDialog dialog)
        {
            // Modal overloads default to the "TopMost" owner instead of "MainWindow".
            return dialogService.ShowDialog(dialog, "TopMost");
        }

        /// <summary>
        /// Opens a dialog of the specified type in a modal state.
        /// </summary>
        public static bool? ShowDialog<TDialog>(this IDialogService dialogService)
            where TDialog : IDialog
        {
            return dialogService.ShowDialog<TDialog>("TopMost");
        }

        /// <summary>
        /// Opens a dialog of the specified type in a modal state.
        /// </summary>
        public static bool? ShowDialog<TDialog>(this IDialogService dialogService, string ownerID)
             where TDialog : IDialog
        {
            return dialogService.ShowDialog<TDialog>(null, ownerID);
        }

        /// <summary>
        /// Opens a dialog of the specified type in a modal state.
        /// </summary>
        public static bool? ShowDialog<TDialog>(this IDialogService dialogService, Action<TDialog> initializer)
            where TDialog : IDialog
        {
            return dialogService.ShowDialog(initializer, "TopMost");
        }

        /// <summary>
        /// Opens a dialog of the specified type in a modal state.
        /// </summary>
        public static bool? ShowDialog<TDialog>(this IDialogService dialogService, Action<TDialog> initializer,
            string ownerID)
            where TDialog : IDialog
        {
            var dialog = CreateDialog(dialogService, initializer);
            return dialogService.ShowDialog(dialog, ownerID);
        }

        /// <summary>
        /// Opens the specified dialog in a modal state.
        /// </summary>
        public static Task<bool?> ShowDialogAsync(this IDialogService dialogService, IDialog dialog)
        {
            return dialogService.ShowDialogAsync(dialog, "TopMost");
        }

        /// <summary>
        /// Opens a dialog of the specified type in a modal state.
        /// </summary>
        public static Task<bool?> ShowDialogAsync<TDialog>(this IDialogService dialogService)
            where TDialog : IDialog
        {
            return dialogService.ShowDialogAsync<TDialog>("TopMost");
        }

        /// <summary>
        /// Opens a dialog of the specified type in a modal state.
        /// </summary>
        public static Task<bool?> ShowDialogAsync<TDialog>(this IDialogService dialogService, string ownerID)
             where TDialog : IDialog
        {
            return dialogService.ShowDialogAsync<TDialog>(null, ownerID);
        }

        /// <summary>
        /// Opens a dialog of the specified type in a modal state.
        /// </summary>
        public static Task<bool?> ShowDialogAsync<TDialog>(this IDialogService dialogService, Action<TDialog> initializer)
            where TDialog : IDialog
        {
            return dialogService.ShowDialogAsync(initializer, "TopMost");
        }

        /// <summary>
        /// Opens a dialog of the specified type in a modal state.
        /// </summary>
        public static Task<bool?> ShowDialogAsync<TDialog>(this IDialogService dialogService, Action<TDialog> initializer, string ownerID)
            where TDialog : IDialog
        {
            var dialog = CreateDialog(dialogService, initializer);
            return dialogService.ShowDialogAsync(dialog, ownerID);
        }

        /// <summary>
        /// Closes the dialog of the specified type if it is opened.
        /// </summary>
        public static void CloseDialog<TDialog>(this IDialogService dialogService)
            where TDialog : IDialog
        {
            // Only the most recently opened dialog of this type is closed; any other open
            // instances stay open.
            var dialog = dialogService.GetDialog<TDialog>();
            if (dialog != null)
            {
                dialog.Close();
            }
        }

        private static TDialog GetDialog<TDialog>(this IDialogService dialogService)
            where TDialog : IDialog
        {
            // OfType also skips nulls, and LastOrDefault returns default(TDialog) when none is
            // open.
            return dialogService.OpenDialogs.OfType<TDialog>().LastOrDefault();
        }

        private static TDialog CreateDialog<TDialog>(this IDialogService dialogService, Action<TDialog> initializer)
            where TDialog : IDialog
        {
            // Reuse takes priority: if a dialog of this type is already open, it is returned
            // without creating or initializing a new one.
            var dialog = GetDialog<TDialog>(dialogService);

            if (dialog == null)
            {
                // The locator is tried first, so registered instances and their dependencies win
                // over direct construction.
                if (!ServiceLocator.Current.TryGetInstance(out dialog))
                {
                    // Needs a public parameterless constructor; without one,
                    // Activator.CreateInstance throws MissingMethodException.
                    dialog = Activator.CreateInstance<TDialog>();
                }

                // The initializer runs only on a newly obtained dialog and never on a reused open
                // one.
                if (initializer != null)
                {
                    initializer(dialog);
                }
            }
            return dialog;
        }
    }
}
