/*
 * IsAnyOfGivenKeysPressed reads the live keyboard state. IsKeyPressed only checks whether the
 * given key is among the listed keys.
 */
using System;
using System.Linq;
using System.Windows.Input;

namespace Telerik.BlackDragon.Common.Helpers
{
    public static class KeyboardHelper
    {
        public static bool IsAnyOfGivenKeysPressed(params Key[] keys)
        {
            return keys.Any(x => Keyboard.IsKeyDown(x));
        }

        public static bool IsKeyPressed(Key pressedKey, params Key[] keys)
        {
            return keys.Contains(pressedKey);
        }
    }
}
