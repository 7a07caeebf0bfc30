/*
 * Drives the simulator's windows. PromptForStartupInfoAsync shows a working-folder window and
 * returns a task that completes when the user closes it. Initialize then takes the simulator
 * dialog from the container, makes it the main window and closes the prompt, and Run shows the
 * dialog. Closing the simulator dialog, or closing the prompt without choosing to open the
 * simulator, shuts the application down.
 */
namespace Telerik.BlackDragon.Client.Simulator.Bootstrapping
{
    using System;
    using System.ComponentModel.Composition.Hosting;
    using System.Threading.Tasks;
    using System.Windows;
    using Telerik.BlackDragon.Client.Simulator;

    public class WindowsSimulatorShell : ISimulatorShell
    {
        private SimulatorDialog simulatorWindow;
        private TaskCompletionSource<bool> promptForStartupInfoCompletionSource;
        private SelectWorkingFolderWindow promptForStartupInfoWindow;

        public void Initialize(CompositionContainer container)
        {
            this.simulatorWindow = container.GetExportedValue<SimulatorDialog>();
            this.simulatorWindow.Closed += this.OnSimulatorWindowClosed;
            Application.Current.MainWindow = this.simulatorWindow;

            // The prompt's Closing handler is already unhooked at this point, so this close goes
            // through instead of being cancelled again.
            if (this.promptForStartupInfoWindow != null)
            {
                this.promptForStartupInfoWindow.Close();
            }
        }

        public void Run(CompositionContainer container)
        {
            this.simulatorWindow.ShowSimulator();
        }

        private void OnSimulatorWindowClosed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }

        public Task<bool> PromptForStartupInfoAsync(CompositionContainer container)
        {
            // A second prompt cancels the earlier task and closes its window after unhooking the
            // handler, so that close neither sets a result nor shuts the application down.
            if (this.promptForStartupInfoCompletionSource != null)
            {
                this.promptForStartupInfoCompletionSource.TrySetCanceled();
                this.promptForStartupInfoWindow.Closing -= this.OnPromptForStartupInfoWindowClosing;
                this.promptForStartupInfoWindow.Close();
            }

            this.promptForStartupInfoCompletionSource = new TaskCompletionSource<bool>();
            this.promptForStartupInfoWindow = container.GetExportedValue<SelectWorkingFolderWindow>();
            this.promptForStartupInfoWindow.Closing += this.OnPromptForStartupInfoWindowClosing;
            this.promptForStartupInfoWindow.Show();

            return this.promptForStartupInfoCompletionSource.Task;
        }

        private void OnPromptForStartupInfoWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.promptForStartupInfoWindow.Closing -= this.OnPromptForStartupInfoWindowClosing;
            // The task receives the user's choice before the window's fate is decided, whichever
            // way the user chose.
            this.promptForStartupInfoCompletionSource.SetResult(this.promptForStartupInfoWindow.ShouldOpenSimulator);

            if (promptForStartupInfoWindow.ShouldOpenSimulator)
            {
                // Keeps the prompt open when the simulator will open; Initialize closes it later,
                // once the simulator dialog exists.
                e.Cancel = true;
            }
            else
            {
                Application.Current.Shutdown();
            }
        }
    }
}
