/*
 * Converts a single KeyChordGesture to and from text. Steps are separated by ',' and each step is
 * modifiers and a key joined with '+', read through WPF's ModifierKeysConverter and KeyConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace Telerik.BlackDragon.Client.UI
{
    public class KeyChordGestureConverter : TypeConverter
    {
        private const char ChordsSeparator = ',';
        private static readonly KeyConverter keyConverter = new KeyConverter();
        private static readonly ModifierKeysConverter modifierKeysConverter = new ModifierKeysConverter();

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // String output is offered only when the context's instance is a KeyChordGesture,
            // though ConvertTo itself does not need a context.
            return destinationType == typeof(string) && context != null && context.Instance != null
                   && context.Instance is KeyChordGesture;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string keyGestureText = value as string;
            if (keyGestureText == null)
            {
                throw new ArgumentOutOfRangeException("value");
            }

            return ParseGesture(keyGestureText);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }

            if (destinationType != typeof(string))
            {
                throw new ArgumentOutOfRangeException("destinationType");
            }

            if (value == null)
            {
                return string.Empty;
            }

            KeyChordGesture g = (KeyChordGesture)value;
            return GestureToString(g);
        }

        public static string GestureToString(KeyChordGesture gesture)
        {
            // Each step's text comes from its own ToString, joined with ',' and no spaces.
            return string.Join(KeyChordGestureConverter.ChordsSeparator.ToString(), gesture.Gestures.Select(x => x.ToString()));
        }

        public static KeyChordGesture ParseGesture(string input)
        {
            var gesture = new KeyChordGesture();
            // Each comma-separated part becomes one step, in order, so "Ctrl+K, Ctrl+C" yields two
            // steps.
            foreach (var item in input.Split(KeyChordGestureConverter.ChordsSeparator).Select(ParseGestureItem))
            {
                gesture.Gestures.Add(item);
            }

            return gesture;
        }

        private static GestureItemBase ParseGestureItem(string part)
        {
            // Every piece but the last is a modifier ORed into the set. Example: "Ctrl+Shift+K"
            // gives Control|Shift with Key.K, and "K" alone gives no modifiers.
            var keyParts = part.Split('+').Select(s => s.Trim()).ToArray();
            ModifierKeys modifiers = ModifierKeys.None;
            for (int i = 0; i < keyParts.Length - 1; ++i)
            {
                // An unrecognized modifier or key name makes the converter throw, failing the
                // whole parse.
                var mk = (ModifierKeys)modifierKeysConverter.ConvertFromString(keyParts[i]);
                modifiers |= mk;
            }

            //the last part becomes the actual key.
            string keyText = keyParts.Last();
            Key key = (Key)keyConverter.ConvertFromString(keyText);
            return new KeyChordGestureItem() { Key = key, Modifiers = modifiers };
        }
    }
}
