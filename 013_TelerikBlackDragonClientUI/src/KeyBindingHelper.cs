/*
 * Translates between display text and KeyGesture text for arrow and punctuation keys by chained
 * string replacement, with each Replace working on the previous result.
 */
using System.Windows.Input;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    ///     Key gestures can only serialize to strings like F1 for the F1 key, but
    ///     up arrow key is Up. Here we'll provide static methods to convert gestures to or
    ///     from strings, converting to a user readable form, or converting to a Gesture-compatible 
    ///     format.
    /// </summary>
    public static class KeyBindingHelper
    {
        private static readonly string upArrow = "Up Arrow";
        private static readonly string downArrow = "Down Arrow";
        private static readonly string leftArrow = "Left Arrow";
        private static readonly string rightArrow = "Right Arrow";

        private static readonly string oemQuestion = "/";
        private static readonly string oemMinus = "-";
        private static readonly string oemOpeningBrackets = "[";
        private static readonly string oemClosingBrackets = "]";
        private static readonly string oemQuotes = "'";
        private static readonly string oemPeriod = ".";
        /// <summary>
        /// Includes the "+" separator, so only a comma that follows a modifier, as in "Ctrl+,", is
        /// matched; a comma elsewhere is left alone.
        /// </summary>
        private static readonly string oemComma = "+,";

        /// <summary>
        /// Example: "Ctrl+Up Arrow" becomes "Ctrl+Up", and "Ctrl+," becomes "Ctrl+OemComma". The
        /// comma rule puts back the "+" it consumes, which keeps the separator in place.
        /// </summary>
        public static string ConvertToKeyGesture(string keyBindings)
        {
            return keyBindings.Replace(upArrow, Key.Up.ToString())
                .Replace(downArrow, Key.Down.ToString())
                .Replace(leftArrow, Key.Left.ToString())
                .Replace(rightArrow, Key.Right.ToString())
                .Replace(oemQuestion, Key.Oem2.ToString())
                .Replace(oemMinus, Key.OemMinus.ToString())
                .Replace(oemOpeningBrackets, Key.Oem4.ToString())
                .Replace(oemClosingBrackets, Key.Oem6.ToString())
                .Replace(oemQuotes, Key.Oem7.ToString())
                .Replace(oemComma, "+" + Key.OemComma.ToString())
                .Replace(oemPeriod, Key.OemPeriod.ToString());
        }

        /// <summary>
        /// Reverse mapping in which the enum names are matched as plain substrings anywhere in the
        /// text: "Ctrl+Up" becomes "Ctrl+Up Arrow", and "Ctrl+OemComma" becomes "Ctrl+,".
        /// </summary>
        public static string ConvertFromKeyGesture(string keyBindings)
        {
            return keyBindings.Replace(Key.Up.ToString(), upArrow)
                .Replace(Key.Down.ToString(), downArrow)
                .Replace(Key.Left.ToString(), leftArrow)
                .Replace(Key.Right.ToString(), rightArrow)
                .Replace(Key.Oem2.ToString(), oemQuestion)
                .Replace(Key.OemMinus.ToString(), oemMinus)
                .Replace(Key.Oem4.ToString(), oemOpeningBrackets)
                .Replace(Key.Oem6.ToString(), oemClosingBrackets)
                .Replace(Key.Oem7.ToString(), oemQuotes)
                .Replace(Key.OemPeriod.ToString(), oemPeriod)
                .Replace("+" + Key.OemComma.ToString(), oemComma);
        }
    }
}
