/*
 * Supplies theme resource keys for two combo box colors of one Visual Studio theme category. Each
 * is created on first read from a fixed GUID and entry name and cached in a static field.
 * ColorProvider's AccentColor tries them in order.
 */
using System;
using Microsoft.VisualStudio.Shell;

namespace Telerik.BlackDragon.Client
{
    /// <see cref="http://msdn.microsoft.com/en-us/library/cc826164.aspx"/>
    internal static class EnvironmentColorKeys
    {
        /// <summary>
        /// Category GUID that both keys share.
        /// </summary>
        private static readonly Guid environmentVS12ColorKeys = new Guid("624ed9c3-bdfd-41fa-96c3-7c824ea32e3d");
        private static ThemeResourceKey comboBoxFocusedBorderColor;
        private static ThemeResourceKey comboBoxButtonMouseOverSeparatorColor;

        internal static ThemeResourceKey ComboBoxFocusedBorderColor
        {
            get
            {
                if (comboBoxFocusedBorderColor == null)
                {
                    comboBoxFocusedBorderColor = new ThemeResourceKey(environmentVS12ColorKeys, "ComboBoxFocusedBorder", ThemeResourceKeyType.BackgroundColor);
                }

                return comboBoxFocusedBorderColor;
            }
        }

        internal static ThemeResourceKey ComboBoxButtonMouseOverSeparatorColor
        {
            get
            {
                if (comboBoxButtonMouseOverSeparatorColor == null)
                {
                    // Second choice for AccentColor, read only after the focused-border lookup
                    // fails.
                    comboBoxButtonMouseOverSeparatorColor = new ThemeResourceKey(environmentVS12ColorKeys, "ComboBoxButtonMouseOverSeparator", ThemeResourceKeyType.BackgroundColor);
                }

                return comboBoxButtonMouseOverSeparatorColor;
            }
        }
    }
}
