/*
 * Static helpers for keyboard modifier flags. Some test a given ModifierKeys value, and others
 * read the live Keyboard.Modifiers. AddModifier and RemoveModifier build new flag values without
 * changing their input.
 */
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.Controls.CodeEditor.Utilities
{
    public static class KeyboardHelper
    {
        /// <summary>
        /// Every bit of modifier must be set, so Control|Shift requires both keys, and
        /// ModifierKeys.None always returns true.
        /// </summary>
        public static bool IsModifierPressed(ModifierKeys modifiers, ModifierKeys modifier)
        {
            return (modifiers & modifier) == modifier;
        }

        public static bool IsShiftPressed(ModifierKeys modifiers)
        {
            return IsModifierPressed(modifiers, ModifierKeys.Shift);
        }

        public static bool IsModifierPressed(ModifierKeys modifier)
        {
            return IsModifierPressed(Keyboard.Modifiers, modifier);
        }

        /// <summary>
        /// Tests the key itself, not the modifier state.
        /// </summary>
        public static bool IsAltKey(Key key)
        {
            return key == Key.LeftAlt || key == Key.RightAlt;
        }

        public static bool IsCtrlKey(Key key)
        {
            return key == Key.LeftCtrl || key == Key.RightCtrl;
        }

        public static bool IsShiftPressed()
        {
            return KeyboardHelper.IsModifierPressed(ModifierKeys.Shift);
        }

        public static bool IsAltPressed()
        {
            return KeyboardHelper.IsModifierPressed(ModifierKeys.Alt);
        }

        /// <summary>
        /// Checks only the Control bit of the live modifiers.
        /// </summary>
        public static bool IsCtrlOrMacPressed()
        {
            return (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
        }

        internal static bool IsKeyboardFocusWithin(this UIElement element)
        {
            return element.IsKeyboardFocusWithin;
        }

        public static ModifierKeys AddModifier(ModifierKeys modifiers, ModifierKeys modifier)
        {
            return modifiers | modifier;
        }

        /// <summary>
        /// Clears just the bits of modifier that are present. For example, Control|Shift minus
        /// Shift gives (C|S)^S = Control, while Control minus Alt gives Control^0 = Control.
        /// </summary>
        public static ModifierKeys RemoveModifier(ModifierKeys modifiers, ModifierKeys modifier)
        {
            return modifiers ^ (modifiers & modifier);
        }
    }
}
