/*
 * Registers class-wide command bindings so that every Window handles the close, maximize, minimize
 * and restore window commands. Close can always execute. The state commands can execute only when
 * the window can be resized and is not already in the target state.
 */
namespace Telerik.BlackDragon.Client.Simulator
{
    using System.Windows;
    using System.Windows.Input;
    using Telerik.BlackDragon.Client;
    using Telerik.Windows.Controls;

    internal class WindowCommandBindingsController : IController
    {
        public WindowCommandBindingsController()
        {
            CommandManager.RegisterClassCommandBinding(
                        typeof(Window),
                        new CommandBinding(
                            WindowCommands.Close,
                            (s, e) => ((Window)s).Close()));
            RegisterWindowStateCommandBinding(WindowCommands.Maximize, WindowState.Maximized);
            RegisterWindowStateCommandBinding(WindowCommands.Minimize, WindowState.Minimized);
            RegisterWindowStateCommandBinding(WindowCommands.Restore, WindowState.Normal);
        }

        /// <summary>
        /// Each call adds one binding, and its lambdas capture the target state for that command.
        /// </summary>
        static void RegisterWindowStateCommandBinding(ICommand command, WindowState state)
        {
            CommandManager.RegisterClassCommandBinding(
                typeof(Window),
                new CommandBinding(command,
                    (s, e) => ((Window)s).WindowState = state,
                    (s, e) => { e.CanExecute = CanExecuteWindowResizeCommand((Window)s, state); }));
        }

        private static bool CanExecuteWindowResizeCommand(Window window, WindowState targetState)
        {
            // For example, a maximized resizable window disables Maximize but enables Minimize and
            // Restore, while a NoResize window disables all three.
            return window.ResizeMode != ResizeMode.NoResize && window.WindowState != targetState;
        }
    }
}
