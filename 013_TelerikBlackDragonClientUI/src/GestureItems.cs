using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// A class that represents a key chord gesture item.
    /// </summary>
    public class KeyChordGestureItem : GestureItemBase
    {
        /// <summary>
        /// Gets and sets the key of the gesture.
        /// </summary>
        public Key Key
        {
            get;
            set;
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current object.</returns>
        public override int GetHashCode()
        {
            // Seed 17 and multiplier 23 combine Key and Modifiers so that equal items (same key
            // and same modifiers) always hash alike, as Equals requires.
            int hash = 17;
            hash = (hash * 23) + this.Key.GetHashCode();
            hash = (hash * 23) + this.Modifiers.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Determines whether the specified key chord gesture item is equal to the current object.
        /// </summary>
        /// <param name="value">The key chord gesture item to compare with the current object.</param>
        /// <returns>true if the specified object  is equal to the current object; otherwise, false.</returns>
        public bool Equals(KeyChordGestureItem value)
        {
            if (object.ReferenceEquals(null, value))
            {
                return false;
            }

            if (object.ReferenceEquals(this, value))
            {
                return true;
            }

            // Only Key and Modifiers decide equality; any other state on the base class is
            // ignored, matching GetHashCode.
            return this.Key.Equals(value.Key) && this.Modifiers.Equals(value.Modifiers);
        }

        /// <summary>
        /// Determines whether this instance and another specified object are equal.
        /// </summary>
        /// <param name="obj">The object to compare with the current instance.</param>
        /// <returns>true if the specified object  is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            var other = obj as KeyChordGestureItem;
            // A null or any other type yields false, including other GestureItemBase subclasses
            // with the same key.
            if (other == null)
            {
                return false;
            }

            return this.Equals(other);
        }

        /// <summary>
        /// Returns a string representation of the type.
        /// </summary>
        public override string ToString()
        {
            var sb = new System.Text.StringBuilder(base.ToString());
            // The '+' separates the modifiers from the key only when there are modifiers, so an
            // item without modifiers prints as just its key.
            if (sb.Length > 0)
            {
                sb.Append("+");
            }

            sb.Append(this.Key);

            return sb.ToString();
        }        
        
        /// <summary>
        /// Determines whether the key chord gesture matches the specified modifiers and key.
        /// </summary>
        /// <param name="modifiers">A combination of modifier keys.</param>
        /// <param name="key">A keyboard key.</param>
        /// <returns>True if the gesture item matches the indicated input, otherwise false.</returns>
        public override bool Matches(ModifierKeys modifiers, Key key)
        {
            // Modifiers must match exactly: with Ctrl+Shift held, a Ctrl-only chord does not
            // match.
            return this.Key == key && this.Modifiers == modifiers;
        }
    }

    /// <summary>
    /// A class that represents a key chord gesture item collection.
    /// </summary>
    public class KeyChordGestureItemCollection : Collection<GestureItemBase>
    {
    }
}
