using System;
using System.Windows.Input;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.Extensions
{
    /// <summary>
    /// Provides extension methods for the <see cref="InputBindingCollection" /> class.
    /// </summary>
    public static class InputBindingCollectionExtensions
    {
        /// <summary>
        /// Registers a command in the input binding collection.
        /// </summary>
        /// <param name="thisInstance">The this instance.</param>
        /// <param name="command">The command.</param>
        /// <param name="key">The key.</param>
        /// <param name="modifierKeys">The modifier key.</param>
        /// <param name="commandParameter">The command parameter.</param>
        /// <exception cref="System.ArgumentNullException">thrown when command is null.</exception>
        public static void RegisterCommand(this InputBindingCollection thisInstance, ICommand command, Key key, ModifierKeys modifierKeys = ModifierKeys.None, object commandParameter = null)
        {
            // Only the command is checked; a null collection fails at the Add call.
            Guard.ThrowExceptionIfNull(command, "command");

            KeyBinding keyBinding = new KeyBinding()
            {
                Command = command,
                CommandParameter = commandParameter,
                Key = key,
                Modifiers = modifierKeys
            };

            thisInstance.Add(keyBinding);
        }

        /// <summary>
        /// Registers a command in the input binding collection using two modifier keys: specified modifier, specified modifier and shift.
        /// </summary>
        /// <param name="thisInstance">The this instance.</param>
        /// <param name="command">The command.</param>
        /// <param name="key">The key.</param>
        /// <param name="modifierKeys">The modifier key.</param>
        /// <param name="commandParameter">The command parameter.</param>
        public static void RegisterCommandOrShift(this InputBindingCollection thisInstance, ICommand command, Key key, ModifierKeys modifierKeys = ModifierKeys.None, object commandParameter = null)
        {
            RegisterCommand(thisInstance, command, key, modifierKeys, commandParameter);
            // The Shift variant ORs onto the given modifiers, so passing Shift already yields two
            // identical bindings.
            RegisterCommand(thisInstance, command, key, modifierKeys | ModifierKeys.Shift, commandParameter);
        }

        /// <summary>
        /// Registers a command in the input binding collection using three modifier keys: specified modifier, specified modifier and shift, specified modifier and shift and alt.
        /// </summary>
        /// <param name="thisInstance">The this instance.</param>
        /// <param name="command">The command.</param>
        /// <param name="key">The key.</param>
        /// <param name="modifierKeys">The modifier key.</param>
        /// <param name="commandParameter">The command parameter.</param>
        public static void RegisterCommandOrShiftOrAlt(this InputBindingCollection thisInstance, ICommand command, Key key, ModifierKeys modifierKeys = ModifierKeys.None, object commandParameter = null)
        {
            RegisterCommand(thisInstance, command, key, modifierKeys, commandParameter);
            RegisterCommand(thisInstance, command, key, modifierKeys | ModifierKeys.Shift, commandParameter);
            // No Alt-only variant is registered; only base, base+Shift and base+Shift+Alt.
            RegisterCommand(thisInstance, command, key, modifierKeys | ModifierKeys.Shift | ModifierKeys.Alt, commandParameter);
        }

        /// <summary>
        /// Registers a command in the input binding collection using the control modifier key.
        /// </summary>
        /// <param name="thisInstance">The this instance.</param>
        /// <param name="command">The command.</param>
        /// <param name="key">The key.</param>
        /// <param name="commandParameter">The command parameter.</param>
        public static void RegisterCommandWithCtrlOrApple(this InputBindingCollection thisInstance, ICommand command, Key key, object commandParameter = null)
        {
            // Only Control is bound here; no other platform modifier is added.
            RegisterCommand(thisInstance, command, key, ModifierKeys.Control, commandParameter);
        }

        /// <summary>
        /// Registers a command in the input binding collection using two modifier keys: control, control and shift.
        /// </summary>
        /// <param name="thisInstance">The this instance.</param>
        /// <param name="command">The command.</param>
        /// <param name="key">The key.</param>
        /// <param name="commandParameter">The command parameter.</param>
        public static void RegisterCommandWithCtrlOrApplePlusShift(this InputBindingCollection thisInstance, ICommand command, Key key, object commandParameter = null)
        {
            RegisterCommandWithCtrlOrApple(thisInstance, command, key, commandParameter);
            RegisterCommand(thisInstance, command, key, ModifierKeys.Control | ModifierKeys.Shift, commandParameter);
        }

        /// <summary>
        /// Registers a command in the input binding collection using two modifier keys: control, control and alt.
        /// </summary>
        /// <param name="thisInstance">The this instance.</param>
        /// <param name="command">The command.</param>
        /// <param name="key">The key.</param>
        /// <param name="commandParameter">The command parameter.</param>
        public static void RegisterCommandWithCtrlOrApplePlusAlt(this InputBindingCollection thisInstance, ICommand command, Key key, object commandParameter = null)
        {
            RegisterCommandWithCtrlOrApple(thisInstance, command, key, commandParameter);
            // Same key with Control and with Control+Alt both run the command.
            RegisterCommand(thisInstance, command, key, ModifierKeys.Alt | ModifierKeys.Control, commandParameter);
        }
    }
}
