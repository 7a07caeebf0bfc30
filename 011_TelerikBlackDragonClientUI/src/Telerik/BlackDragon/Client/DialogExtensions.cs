using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Contains helper methods (extensions) for the <see cref="IDialog"/> interface
    /// </summary>
    public static class DialogExtensions
    {
        /// <summary>
        /// Gets whether the dialog is open
        /// </summary>
        /// <returns>A value indicating whether the dialog is open.</returns>
        public static bool IsOpen(this IDialog dialog)
        {
            // Resolves the dialog service from the service locator on every call, so the locator
            // must be configured before any of these extensions run.
            return GetDialogService().IsOpen(dialog);
        }

        /// <summary>
        /// Opens the specified dialog
        /// </summary>
        public static void Show(this IDialog dialog)
        {
            GetDialogService().Show(dialog);
        }

        /// <summary>
        /// Opens the specified dialog in a modal state.
        /// </summary>
        public static bool? ShowDialog(this IDialog dialog)
        {
            // Returns the service's result unchanged; null typically means the dialog closed
            // without an explicit accept or cancel.
            return GetDialogService().ShowDialog(dialog);
        }

        /// <summary>
        /// Opens the specified dialog in a modal state.
        /// </summary>
        public static Task<bool?> ShowDialogAsync(this IDialog dialog)
        {
            return GetDialogService().ShowDialogAsync(dialog);
        }

        private static IDialogService GetDialogService()
        {
            return ServiceLocator.Current.GetInstance<IDialogService>();
        }
    }
}
