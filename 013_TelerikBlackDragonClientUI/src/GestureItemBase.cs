/*
 * Base for one step of a key chord: subclasses decide through Matches whether pressed keys fit the
 * step, and ToString renders the step's modifiers.
 */
using System.Text;
using System.Windows.Input;

namespace Telerik.BlackDragon.Client.UI
{
    public abstract class GestureItemBase
    {
        private static readonly ModifierKeysConverter modifierKeysConverter = new ModifierKeysConverter();
        public abstract bool Matches(ModifierKeys modifiers, Key key);

        public ModifierKeys Modifiers { get; set; }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // With no modifiers the result is an empty string.
            if (Modifiers != ModifierKeys.None)
            {
                builder.Append(modifierKeysConverter.ConvertToString(this.Modifiers));
            }

            return builder.ToString();
        }
    }
}
