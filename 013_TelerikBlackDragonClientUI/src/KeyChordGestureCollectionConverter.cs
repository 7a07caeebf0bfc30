/*
 * Converts between text and a KeyChordGestureCollection: gestures are separated by '|', each part
 * is parsed by KeyChordGestureConverter, and the result is written back joined with " | ".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.UI
{
    public class KeyChordGestureCollectionConverter : TypeConverter
    {
        internal const char GesturesSeparator = '|';
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Conversion to string is offered only when the context's instance is a
            // KeyChordGestureCollection.
            return destinationType == typeof(string) && context != null && context.Instance != null
                   && context.Instance is KeyChordGestureCollection;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string keyGestureText = value as string;
            if (keyGestureText == null)
            {
                // Null or non-string input is rejected; an empty string yields an empty
                // collection.
                throw new ArgumentOutOfRangeException("value");
            }

            KeyChordGestureCollection keyGestures = new KeyChordGestureCollection();
            foreach (KeyChordGesture keyGesture in ParseGestures(keyGestureText))
            {
                keyGestures.Add(keyGesture);
            }

            return keyGestures;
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

            // A null collection becomes an empty string.
            if (value == null)
            {
                return string.Empty;
            }

            KeyChordGestureCollection keyGestures = value as KeyChordGestureCollection;
            return GesturesToString(keyGestures);
        }

        public static string GesturesToString(IEnumerable<KeyChordGesture> gestures)
        {
            // The spaces around the separator do no harm when parsing, because each piece of a
            // step is trimmed.
            string separator = string.Concat(" ", GesturesSeparator, " ");
            return string.Join(separator, gestures.Select(KeyChordGestureConverter.GestureToString));
        }

        public static IEnumerable<KeyChordGesture> ParseGestures(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return Enumerable.Empty<KeyChordGesture>();
            }

            // Parsing is deferred until the result is enumerated, so a bad gesture throws during
            // the caller's loop. Example: "Ctrl+K,Ctrl+C|Ctrl+P" gives two gestures, one with two
            // steps and one with one step.
            return input.Split(GesturesSeparator).Select(KeyChordGestureConverter.ParseGesture);
        }
    }
}
