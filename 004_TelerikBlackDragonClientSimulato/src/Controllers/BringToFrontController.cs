/*
 * Brings the application's main window to the front and restores the last non-minimized state it
 * had. That state is tracked through StateChanged, which is hooked once imports are satisfied, so
 * the main window must already exist by then.
 */
namespace Telerik.BlackDragon.Client.Simulator.Controllers
{
    using System.ComponentModel.Composition;
    using System.Windows;

    public class BringToFrontController : BringToFrontControllerBase
    {
        /// <summary>
        /// Never holds Minimized; until the first state change it keeps the enum default, Normal.
        /// </summary>
        private WindowState lastWindowState;

        [Import]
        public Application Application { get; set; }

        protected override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            this.Application.MainWindow.StateChanged += this.OnMainWindowStateChanged;
        }

        private void OnMainWindowStateChanged(object sender, System.EventArgs e)
        {
            var state = this.Application.MainWindow.WindowState;
            if (state == WindowState.Minimized)
            {
                return;
            }

            this.lastWindowState = state;
        }

        protected override void BringToFront()
        {
            var mainWindow = this.Application.MainWindow;
            if (!mainWindow.IsVisible)
            {
                mainWindow.Show();
            }

            // Passing through Minimized before setting the saved state makes the state change
            // happen even when the window already holds that state; a maximized window, for
            // example, comes back maximized and is then activated.
            mainWindow.WindowState = WindowState.Minimized;
            mainWindow.WindowState = this.lastWindowState;
            mainWindow.Activate();
        }
    }
}
