using System;
using System.Linq;
using System.Windows.Input;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// This class holds a collection of predefined commands, that are associated with the <see cref="CollectionEditor"/> control.
    /// </summary>
    public static class CollectionEditorCommands
    {
        private enum CommandId
        {
            MoveCurrentToNext,
            MoveCurrentToPrevious,
            AddNew,
            Delete
        }

        /// <summary>
        /// The array size follows the enum, so a new CommandId value gets its own slot
        /// automatically.
        /// </summary>
        private static readonly int CommandsCount = Enum.GetNames(typeof(CollectionEditorCommands.CommandId)).Length;

        /// <summary>
        /// Commands are created lazily and indexed by CommandId.
        /// </summary>
        private static readonly RoutedUICommand[] InternalCommands = new RoutedUICommand[CollectionEditorCommands.CommandsCount];

        /// <summary>
        /// Gets the command that adds a new item to the <see cref="CollectionNavigatorBase.Source"/>.
        /// </summary>
        /// <value>The command.</value>
        public static ICommand AddNew
        {
            get
            {
                return CollectionEditorCommands.EnsureCommand(CollectionEditorCommands.CommandId.AddNew);
            }
        }

        /// <summary>
        /// Gets the command that Deletes the current item from the <see cref="CollectionNavigatorBase.Source"/>.
        /// </summary>
        /// <value>The command.</value>
        public static ICommand Delete
        {
            get
            {
                return CollectionEditorCommands.EnsureCommand(CollectionEditorCommands.CommandId.Delete);
            }
        }

        /// <summary>
        /// Gets the command that move the <see cref="CollectionNavigatorBase.CurrentItem"/> to the next in collection.
        /// </summary>
        /// <value>The command.</value>
        public static ICommand MoveCurrentToNext
        {
            get
            {
                return CollectionEditorCommands.EnsureCommand(CollectionEditorCommands.CommandId.MoveCurrentToNext);
            }
        }

        /// <summary>
        /// Gets the command that move the <see cref="CollectionNavigatorBase.CurrentItem"/> to the previous in collection.
        /// </summary>
        /// <value>The command.</value>
        public static ICommand MoveCurrentToPrevious
        {
            get
            {
                return CollectionEditorCommands.EnsureCommand(CollectionEditorCommands.CommandId.MoveCurrentToPrevious);
            }
        }

        private static RoutedUICommand EnsureCommand(CollectionEditorCommands.CommandId commandId)
        {
            int index = (int)commandId;
            // The lock makes sure each command is created only once even when several threads
            // request it, so every caller receives the same instance.
            lock (InternalCommands.SyncRoot)
            {
                if (InternalCommands[index] == null)
                {
                    // The enum name serves as the command Name and GetUIText supplies the display
                    // text, for example AddNew with "Add new".
                    RoutedUICommand command = new RoutedUICommand(GetUIText(commandId), commandId.ToString(), typeof(CollectionEditorCommands));
                    InternalCommands[index] = command;
                }
            }
            // This read happens outside the lock, but the slot is already filled by this point.
            return InternalCommands[index];
        }

        private static string GetUIText(CollectionEditorCommands.CommandId commandId)
        {
            switch (commandId)
            {
                case CollectionEditorCommands.CommandId.MoveCurrentToNext:
                    return "Move to next";

                case CollectionEditorCommands.CommandId.MoveCurrentToPrevious:
                    return "Move to previous";

                case CollectionEditorCommands.CommandId.AddNew:
                    return "Add new";

                case CollectionEditorCommands.CommandId.Delete:
                    return "Delete";
            }
            // A CommandId without a case here gets an empty display text.
            return string.Empty;
        }
    }
}
