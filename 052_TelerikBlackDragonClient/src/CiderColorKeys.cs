/*
 * Supplies theme resource keys for two colors of one Visual Studio theme category. Each key is
 * created on first read and cached in a static field, so later reads reuse it. ColorProvider uses
 * them for AlternativeColor and MouseOverColor.
 */
using System;
using Microsoft.VisualStudio.Shell;

namespace Telerik.BlackDragon.Client
{
    /// <see cref="http://msdn.microsoft.com/en-us/library/cc826165.aspx"/>
    internal static class CiderColorKeys
    {
        /// <summary>
        /// Category GUID shared by both keys; the entry name and key type passed with it select the
        /// color inside the category.
        /// </summary>
        private static readonly Guid ciderColorsGuid = new Guid("92d153ee-57d7-431f-a739-0931ca3f7f70");
        private static ThemeResourceKey commandColor;
        private static ThemeResourceKey hyperLinkMouseOverColor;

        internal static ThemeResourceKey CommandColor
        {
            get
            {
                if (commandColor == null)
                {
                    commandColor = new ThemeResourceKey(ciderColorsGuid, "Command", ThemeResourceKeyType.BackgroundColor);
                }

                return commandColor;
            }
        }

        internal static ThemeResourceKey HyperLinkMouseOverColor
        {
            get
            {
                if (hyperLinkMouseOverColor == null)
                {
                    // The entry name is spelled HyperlinkMouseOver, unlike the property name, and
                    // the theme lookup uses this string.
                    hyperLinkMouseOverColor = new ThemeResourceKey(ciderColorsGuid, "HyperlinkMouseOver", ThemeResourceKeyType.BackgroundColor);
                }

                return hyperLinkMouseOverColor;
            }
        }
    }
}
