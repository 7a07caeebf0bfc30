/*
 * Holds one shared RoutedCommand, created on first read. Dialog binds this instance, so elements
 * must execute this same one to drag.
 */
using System.Windows.Input;

namespace Telerik.BlackDragon.Client.UI
{
    public static class RoutedCommands
    {
        private static RoutedCommand dragWindowCommand;

        public static RoutedCommand DragWindowCommand
        {
            get
            {
                if (dragWindowCommand == null)
                {
                    dragWindowCommand = new RoutedCommand();
                }

                return dragWindowCommand;
            }
        }
    }
}
