/*
 * Supplies the current keyboard modifier keys through a replaceable function. The function
 * defaults to reading Keyboard.Modifiers and is also published to the shared
 * KeyboardModifiers.ModifierKeysFunc.
 */
using System;
using System.Windows.Input;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Defines a access service for KeyboardModifiers
    /// </summary>
    internal class KeyboardModifiersProvider
    {
        private Func<ModifierKeys> modifiersAccessFunc;

        public KeyboardModifiersProvider()
        {
            this.ModifiersAccessFunc = CreateDefaultModifiersAccessFunc();
        }

        public Func<ModifierKeys> ModifiersAccessFunc
        {
            get
            {
                return this.modifiersAccessFunc;
            }
            set
            {
                // Every assignment, including the one in the constructor, overwrites the static
                // KeyboardModifiers.ModifierKeysFunc. Code reading that static therefore sees
                // whichever function was set last.
                this.modifiersAccessFunc = value;

                Telerik.Windows.Controls.KeyboardModifiers.ModifierKeysFunc = value;
            }
        }

        public ModifierKeys Modifiers
        {
            get
            {
                // A null function yields ModifierKeys.None.
                if (this.ModifiersAccessFunc == null)
                {
                    return ModifierKeys.None;
                }
                else
                {
                    return this.ModifiersAccessFunc();
                }
            }
        }

        private static Func<ModifierKeys> CreateDefaultModifiersAccessFunc()
        {            
            // Keyboard.Modifiers is read each time the function runs, not when it is created.
            return () => Keyboard.Modifiers;
        }
    }
}
