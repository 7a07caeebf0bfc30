using System;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// This class exposes command objects from the PropertyGrid.
    /// </summary>
    public class RadPropertyGridCommands
    {
        /// <summary>
        /// Each member's numeric value is used as an index into InternalCommands, so members must
        /// keep their default sequential values starting at zero; adding one also grows the array.
        /// </summary>
        private enum CommandId
        {
            Group,

            Sort,

            Search,

            MoveToNext,

            MoveToPrevious,

            MovePageDown,

            MovePageUp,

            MoveToFirst,

            MoveToLast,

            ExpandCurrentField
        }

        #region Private Properties
        /// <summary>
        /// Derived from the enum so the cache always has one slot per command; with the ten members
        /// here it holds ten entries.
        /// </summary>
        private static readonly int CommandsCount = Enum.GetNames(typeof(CommandId)).Length;

        /// <summary>
        /// Slots stay null until a property getter first asks for that command.
        /// </summary>
        private static readonly RoutedUICommand[] InternalCommands = new RoutedUICommand[CommandsCount];
        #endregion //Private Properties

        #region Public Properties
        /// <summary>
        /// Toggles the GroupPropertyGridCommands according to its given parameter. 
        /// <para>
        /// True - set groups collapsed
        /// </para>
        /// <para>
        /// False - set groups expanded
        /// </para>
        /// </summary>
        public static ICommand Group
        {
            get
            {
                return EnsureCommand(CommandId.Group);
            }
        }

        /// <summary>
        /// Searches for a row which <see cref="PropertyDefinitionBase.PropertyDisplayName"/> contains the given string.
        /// </summary>
        public static ICommand Search
        {
            get
            {
                return EnsureCommand(CommandId.Search);
            }
        }

        /// <summary>
        /// Toggles the SortPropertyGridCommands according to its given parameter.
        /// <para>
        /// True - set groups sorted
        /// </para>
        /// <para>
        /// False - set groups unsorted
        /// </para>
        /// </summary>
        public static ICommand Sort
        {
            get
            {
                return EnsureCommand(CommandId.Sort);
            }
        }

        /// <summary>
        /// Moves to next field.
        /// </summary>
        public static ICommand MoveToNext
        {
            get
            {
                return EnsureCommand(CommandId.MoveToNext);
            }
        }

        /// <summary>
        /// Moves to previous field.
        /// </summary>
        public static ICommand MoveToPrevious
        {
            get
            {
                return EnsureCommand(CommandId.MoveToPrevious);
            }
        }

        /// <summary>
        /// Moves to next page.
        /// </summary>
        public static ICommand MovePageDown
        {
            get
            {
                return EnsureCommand(CommandId.MovePageDown);
            }
        }

        /// <summary>
        /// Moves to previous page.
        /// </summary>
        public static ICommand MovePageUp
        {
            get
            {
                return EnsureCommand(CommandId.MovePageUp);
            }
        }

        /// <summary>
        /// Moves to first field.
        /// </summary>
        public static ICommand MoveToFirst
        {
            get
            {
                return EnsureCommand(CommandId.MoveToFirst);
            }
        }

        /// <summary>
        /// Moves to last field.
        /// </summary>
        public static ICommand MoveToLast
        {
            get
            {
                return EnsureCommand(CommandId.MoveToLast);
            }
        }

        /// <summary>
        /// Expands the definition group that is associated with the current property definition.
        /// </summary>
        public static ICommand ExpandCurrentField
        {
            get 
            {
                return EnsureCommand(CommandId.ExpandCurrentField);
            }
        }
        #endregion //Public Properties

        #region Private Methods
        /// <summary>
        /// Creates each command lazily and caches it, so every read of a property returns the same
        /// instance and bindings or handlers registered against it keep matching.
        /// </summary>
        private static RoutedUICommand EnsureCommand(CommandId commandId)
        {
            int commandIndex = (int)commandId;

            // The null check and the store happen under one lock so two threads asking at once
            // cannot create two different instances for the same command.
            lock (InternalCommands.SyncRoot)
            {
                if (InternalCommands[commandIndex] == null)
                {
                    // The enum member's name becomes the command Name, and the owner type is this
                    // class.
                    RoutedUICommand command = new RoutedUICommand(GetUIText(commandId), commandId.ToString(), typeof(RadPropertyGridCommands));
                    InternalCommands[commandIndex] = command;
                }
            }

            // Read outside the lock; once a slot is set it is never cleared or replaced.
            return InternalCommands[commandIndex];
        }

        /// <summary>
        /// Supplies the human-readable text of the command; any member without a case gets an empty
        /// string.
        /// </summary>
        private static string GetUIText(CommandId commandId)
        {
            switch (commandId)
            {
                case CommandId.Group:
                    return "Group";
                case CommandId.MovePageDown:
                    return "Move page down";
                case CommandId.MovePageUp:
                    return "Move page up";
                case CommandId.MoveToFirst:
                    return "Move to first";
                case CommandId.MoveToLast:
                    return "Move to last";
                case CommandId.MoveToNext:
                    return "Move to next field";
                case CommandId.MoveToPrevious:
                    return "Move to previous field";
                case CommandId.Search:
                    return "Search for a field which display name contains the given string";
                case CommandId.Sort:
                    return "Sort";
                case CommandId.ExpandCurrentField:
                    return "Expands the field that represents the current property definition.";
                default:
                    return string.Empty;
            }
		}
        #endregion //Private Methods
    }
}
