/*
 * Provides the time bar's routed commands, one per CommandId member, creating each RoutedUICommand
 * lazily on first access. Each command is cached, so every later read of the same property returns
 * the same instance. Each public property calls EnsureCommand, which indexes a shared array by the
 * enum's numeric value, fills an empty slot under a lock and takes the command text from
 * GetUIText.
 */
using System.Windows.Input;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Offers access to the commands for the RadTimeBar.
    /// </summary>
    public static class RadTimeBarCommands
    {
        /// <summary>
        /// Counted from the enum's member names, so the cache array grows automatically when a
        /// CommandId member is added; with the seven members shown it is 7.
        /// </summary>
        private static readonly int CommandsCount = System.Enum.GetNames(typeof(CommandId)).Length;
        /// <summary>
        /// Slot i holds the command for the CommandId whose value is i; slots stay null until first
        /// requested.
        /// </summary>
        private static readonly RoutedUICommand[] InternalCommands = new RoutedUICommand[CommandsCount];

        /// <summary>
        /// Members take the implicit values 0 to 6 in declaration order, and EnsureCommand uses
        /// each value directly as the array index.
        /// </summary>
        private enum CommandId : byte
        {
            ExpandVisiblePeriod,
            ExpandVisiblePeriodToStart,
            ExpandVisiblePeriodToEnd,
            SelectGroupInterval,
            SelectGroupIntervalStart,
            SelectGroupIntervalEnd,
            CenterSelection
        }

        /// <summary>
        /// Gets the RadTimeBarCommands.ExpandVisiblePeriod command.
        /// </summary>
        public static RoutedUICommand ExpandVisiblePeriod
        {
            get
            {
                return EnsureCommand(CommandId.ExpandVisiblePeriod);
            }
        }

        /// <summary>
        /// Gets the RadTimeBarCommands.ExpandVisiblePeriodToStart command.
        /// </summary>
        public static RoutedUICommand ExpandVisiblePeriodToStart
        {
            get
            {
                return EnsureCommand(CommandId.ExpandVisiblePeriodToStart);
            }
        }

        /// <summary>
        /// Gets the RadTimeBarCommands.ExpandVisiblePeriodToEnd command.
        /// </summary>
        public static RoutedUICommand ExpandVisiblePeriodToEnd
        {
            get
            {
                return EnsureCommand(CommandId.ExpandVisiblePeriodToEnd);
            }
        }

        /// <summary>
        /// Gets the RadTimeBarCommands.SelectGroupInterval command.
        /// </summary>
        public static RoutedUICommand SelectGroupInterval
        {
            get
            {
                return EnsureCommand(CommandId.SelectGroupInterval);
            }
        }

        /// <summary>
        /// Gets the RadTimeBarCommands.SelectGroupIntervalStart command.
        /// </summary>
        public static RoutedUICommand SelectGroupIntervalStart
        {
            get
            {
                return EnsureCommand(CommandId.SelectGroupIntervalStart);
            }
        }

        /// <summary>
        /// Gets the RadTimeBarCommands.SelectGroupIntervalEnd command.
        /// </summary>
        public static RoutedUICommand SelectGroupIntervalEnd
        {
            get
            {
                return EnsureCommand(CommandId.SelectGroupIntervalEnd);
            }
        }

        /// <summary>
        /// Gets the RadTimeBarCommands.CenterSelection command.
        /// </summary>
        public static RoutedUICommand CenterSelection
        {
            get
            {
                return EnsureCommand(CommandId.CenterSelection);
            }
        }

        private static RoutedUICommand EnsureCommand(CommandId commandId)
        {
            int index = (byte)commandId;
            // Returns null for any value outside 0 to CommandsCount minus 1, such as a cast byte
            // that names no member.
            if (index < 0 || index >= CommandsCount)
            {
                return null;
            }

            //The critical code follows.
            lock (InternalCommands.SyncRoot)
            {
                if (InternalCommands[index] == null)
                {
                    // The command's Name is the enum member's name, its owner type is
                    // RadTimeBarCommands and its Text comes from GetUIText.
                    RoutedUICommand command = new RoutedUICommand(GetUIText(commandId), commandId.ToString(), typeof(RadTimeBarCommands));
                    InternalCommands[index] = command;
                }
            }

            // Read outside the lock; once a slot is filled it is never replaced, so the returned
            // instance stays the same.
            return InternalCommands[index];
        }

        private static string GetUIText(CommandId commandId)
        {
            // A member with no case below keeps the empty string, so a new CommandId member needs
            // a case here to get visible text.
            string Text = string.Empty;
            switch (commandId)
            {
                case CommandId.ExpandVisiblePeriod:
                    Text = "ExpandVisiblePeriod";
                    break;
                case CommandId.ExpandVisiblePeriodToStart:
                    Text = "ExpandVisiblePeriodToStart";
                    break;
                case CommandId.ExpandVisiblePeriodToEnd:
                    Text = "ExpandVisiblePeriodToEnd";
                    break;
                case CommandId.SelectGroupInterval:
                    Text = "SelectGroupInterval";
                    break;
                case CommandId.SelectGroupIntervalStart:
                    Text = "SelectGroupIntervalStart";
                    break;
                case CommandId.SelectGroupIntervalEnd:
                    Text = "SelectGroupIntervalEnd";
                    break;
                case CommandId.CenterSelection:
                    Text = "CenterSelection";
                    break;
            }

            return Text ?? string.Empty;
        }
    }
}
