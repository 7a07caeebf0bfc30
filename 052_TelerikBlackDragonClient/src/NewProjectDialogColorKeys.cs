/*
 * Supplies theme resource keys for seven colors of one Visual Studio theme category, identified by
 * a single GUID. Each property builds its key on first read from that GUID, an entry name and a
 * key type, caches it in its own static field and returns that instance afterwards. ColorProvider
 * feeds these keys to its themed lookups, each with its own fixed fallback.
 */
using System;
using Microsoft.VisualStudio.Shell;

namespace Telerik.BlackDragon.Client
{
    /// <see cref="http://msdn.microsoft.com/en-us/library/dn253677.aspx"/>
    internal static class NewProjectDialogColorKeys
    {
        /// <summary>
        /// Category GUID shared by every key below; the entry name and key type pick the color
        /// inside it.
        /// </summary>
        private static readonly Guid newProjectDialogColorsGuid = new Guid("c36c426e-31c9-4048-84cf-31c111d65ec0");
        private static ThemeResourceKey contentTextColor;
        private static ThemeResourceKey contentSelectedColor;
        private static ThemeResourceKey contentSelectedTextColor;
        private static ThemeResourceKey checkBoxTextColor;
        private static ThemeResourceKey textBoxMouseOverBorder;
        private static ThemeResourceKey wonderbarTreeInactiveSelected;
        private static ThemeResourceKey backgroundColor;

        internal static ThemeResourceKey BackgroundColor
        {
            get
            {
                if (backgroundColor == null)
                {
                    backgroundColor = new ThemeResourceKey(newProjectDialogColorsGuid, "Background", ThemeResourceKeyType.BackgroundColor);
                }

                return backgroundColor;
            }
        }

        internal static ThemeResourceKey CheckBoxTextColor
        {
            get
            {
                if (checkBoxTextColor == null)
                {
                    // Uses the foreground type, so it resolves the check box text color rather
                    // than its background; StrongColor reads it.
                    checkBoxTextColor = new ThemeResourceKey(newProjectDialogColorsGuid, "CheckBox", ThemeResourceKeyType.ForegroundColor);
                }

                return checkBoxTextColor;
            }
        }

        internal static ThemeResourceKey ContentSelectedColor
        {
            get
            {
                if (contentSelectedColor == null)
                {
                    // Same entry name as ContentSelectedTextColor; only the key type differs,
                    // background here.
                    contentSelectedColor = new ThemeResourceKey(newProjectDialogColorsGuid, "ContentSelected", ThemeResourceKeyType.BackgroundColor);
                }

                return contentSelectedColor;
            }
        }

        internal static ThemeResourceKey ContentSelectedTextColor
        {
            get
            {
                if (contentSelectedTextColor == null)
                {
                    // Foreground of the ContentSelected entry, so this key and
                    // ContentSelectedColor are separate keys in separate fields even though they
                    // share a name.
                    contentSelectedTextColor = new ThemeResourceKey(newProjectDialogColorsGuid, "ContentSelected", ThemeResourceKeyType.ForegroundColor);
                }

                return contentSelectedTextColor;
            }
        }

        internal static ThemeResourceKey ContentTextColor
        {
            get
            {
                if (contentTextColor == null)
                {
                    // Foreground of the Content entry; ColorProvider reads it for both MarkerColor
                    // and DefaultForegroundColor.
                    contentTextColor = new ThemeResourceKey(newProjectDialogColorsGuid, "Content", ThemeResourceKeyType.ForegroundColor);
                }

                return contentTextColor;
            }
        }

        internal static ThemeResourceKey WonderbarTreeInactiveSelectedColor
        {
            get
            {
                if (wonderbarTreeInactiveSelected == null)
                {
                    // The field name drops the Color suffix that the property carries; the entry
                    // name string is what the theme lookup matches.
                    wonderbarTreeInactiveSelected = new ThemeResourceKey(newProjectDialogColorsGuid, "WonderbarTreeInactiveSelected", ThemeResourceKeyType.BackgroundColor);
                }

                return wonderbarTreeInactiveSelected;
            }
        }

        internal static ThemeResourceKey TextBoxMouseOverBorderColor
        {
            get
            {
                if (textBoxMouseOverBorder == null)
                {
                    // Feeds ComplementaryColor; cached in textBoxMouseOverBorder, a field named
                    // without the Color suffix.
                    textBoxMouseOverBorder = new ThemeResourceKey(newProjectDialogColorsGuid, "TextBoxMouseOverBorder", ThemeResourceKeyType.BackgroundColor);
                }

                return textBoxMouseOverBorder;
            }
        }
    }
}
