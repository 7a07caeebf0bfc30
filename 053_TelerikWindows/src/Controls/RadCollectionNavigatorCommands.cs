/*
 * Defines the seven navigation and editing commands as lazily created RoutedUICommand instances
 * and binds each one at class level to the execute and can-execute handlers of
 * RadCollectionNavigator. RegisterCommands runs once from the static constructor, so every
 * navigator instance gets the bindings through CommandManager without per-instance setup.
 * RadCollectionNavigatorCommands returns the same command object for a given CommandId on every
 * call, so a button's Command and the class binding match by reference.
 */
using System;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    public partial class RadCollectionNavigator
    {
        /// <summary>
        /// A class binding is consulted whenever a routed command reaches any
        /// RadCollectionNavigator instance, so no instance needs its own CommandBindings entry.
        /// </summary>
        private static void RegisterCommand(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandManager.RegisterClassCommandBinding(typeof(RadCollectionNavigator), new CommandBinding(command, executed, canExecute));
        }

        /// <summary>
        /// Each command property used here creates its command on first access, so this call also
        /// instantiates all seven commands.
        /// </summary>
        private static void RegisterCommands()
        {
            RegisterCommand(RadCollectionNavigatorCommands.MoveCurrentToFirst, new ExecutedRoutedEventHandler(OnMoveCurrentToFirst), new CanExecuteRoutedEventHandler(CanMoveCurrentToFirstExecute));
            RegisterCommand(RadCollectionNavigatorCommands.MoveCurrentToLast, new ExecutedRoutedEventHandler(OnMoveCurrentToLast), new CanExecuteRoutedEventHandler(CanMoveCurrentToLastExecute));

            RegisterCommand(RadCollectionNavigatorCommands.MoveCurrentToNext, new ExecutedRoutedEventHandler(OnMoveCurrentToNext), new CanExecuteRoutedEventHandler(CanMoveCurrentToNextExecute));
            RegisterCommand(RadCollectionNavigatorCommands.MoveCurrentToPrevious, new ExecutedRoutedEventHandler(OnMoveCurrentToPrevious), new CanExecuteRoutedEventHandler(CanMoveCurrentToPreviousExecute));

            RegisterCommand(RadCollectionNavigatorCommands.BeginEdit, new ExecutedRoutedEventHandler(OnBeginEdit), new CanExecuteRoutedEventHandler(CanBeginEditExecute));

            RegisterCommand(RadCollectionNavigatorCommands.AddNew, new ExecutedRoutedEventHandler(OnAddNew), new CanExecuteRoutedEventHandler(CanAddNewExecute));
            RegisterCommand(RadCollectionNavigatorCommands.Delete, new ExecutedRoutedEventHandler(OnDelete), new CanExecuteRoutedEventHandler(CanDeleteExecute));
        }
    }

    public static class RadCollectionNavigatorCommands
    {
        public static ICommand AddNew
        {
            get { return EnsureCommand(CommandId.AddNew); }
        }

        public static ICommand Delete
        {
            get { return EnsureCommand(CommandId.Delete); }
        }

        public static ICommand MoveCurrentToFirst
        {
            get { return EnsureCommand(CommandId.MoveCurrentToFirst); }
        }

        public static ICommand MoveCurrentToLast
        {
            get { return EnsureCommand(CommandId.MoveCurrentToLast); }
        }

        public static ICommand MoveCurrentToNext
        {
            get { return EnsureCommand(CommandId.MoveCurrentToNext); }
        }

        public static ICommand MoveCurrentToPrevious
        {
            get { return EnsureCommand(CommandId.MoveCurrentToPrevious); }
        }

        public static ICommand BeginEdit
        {
            get { return EnsureCommand(CommandId.BeginEdit); }
        }

        /// <summary>
        /// The values must stay 0 to 6 with no gaps, because each value is used directly as an
        /// index into internalCommands, whose length is the member count.
        /// </summary>
        private enum CommandId
        {
            MoveCurrentToFirst = 0,
            MoveCurrentToLast,
            MoveCurrentToNext,
            MoveCurrentToPrevious,
            BeginEdit,
            AddNew,
            Delete
        }

        /// <summary>
        /// Static initializers run in textual order, so commandsCount must stay above
        /// internalCommands; if the two were swapped, the array would be built with length 0 and
        /// every EnsureCommand call would throw IndexOutOfRangeException.
        /// </summary>
        private static readonly int commandsCount = Enum.GetNames(typeof(RadCollectionNavigatorCommands.CommandId)).Length;
        private static readonly RoutedUICommand[] internalCommands = new RoutedUICommand[commandsCount];

        /// <summary>
        /// The lock means two threads asking for the same command at once create only one instance;
        /// for AddNew, for example, the index is 5 and the command gets the text Add new and the
        /// name AddNew.
        /// </summary>
        private static RoutedUICommand EnsureCommand(CommandId commandId)
        {
            int index = (int)commandId;
            lock (internalCommands.SyncRoot)
            {
                if (internalCommands[index] == null)
                {
                    RoutedUICommand command = new RoutedUICommand(RadCollectionNavigatorCommands.GetUIText(commandId), commandId.ToString(), typeof(RadCollectionNavigatorCommands));
                    internalCommands[index] = command;
                }
            }
            return internalCommands[index];
        }

        /// <summary>
        /// Supplies the RoutedUICommand text, and the default branch returns an empty string for a
        /// value outside the enum.
        /// </summary>
        private static string GetUIText(CommandId commandId)
        {
            switch (commandId)
            {
                case CommandId.MoveCurrentToFirst:
                    return "Move to first";
                case CommandId.MoveCurrentToLast:
                    return "Move to last";
                case CommandId.MoveCurrentToNext:
                    return "Move to next";
                case CommandId.MoveCurrentToPrevious:
                    return "Move to previous";
                case CommandId.BeginEdit:
                    return "Begin edit";
                case CommandId.AddNew:
                    return "Add new";
                case CommandId.Delete:
                    return "Delete";
                default:
                    return string.Empty;
            }
        }
    }
}
