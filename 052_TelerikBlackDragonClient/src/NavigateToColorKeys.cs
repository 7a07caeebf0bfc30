/*
 * Supplies the theme resource key for the NavigateTo result list accent border, built on first
 * read and cached; ColorProvider's HeaderColor tries it first.
 */
using System;
using Microsoft.VisualStudio.Shell;

namespace Telerik.BlackDragon.Client
{
    /// <see cref="http://msdn.microsoft.com/en-us/library/dn253676.aspx"/>
    internal static class NavigateToColorKeys
    {
        private static readonly Guid navigateToColorsGuid = new Guid("d58e4793-9fe6-450b-b200-b93a3c17aa12");
        private static ThemeResourceKey resultListAccentBorderColor;

        internal static ThemeResourceKey ResultListAccentBorderColor
        {
            get
            {
                if (resultListAccentBorderColor == null)
                {
                    // Background type of the ResultListAccentBorder entry in the category above.
                    resultListAccentBorderColor = new ThemeResourceKey(navigateToColorsGuid, "ResultListAccentBorder", ThemeResourceKeyType.BackgroundColor);
                }

                return resultListAccentBorderColor;
            }
        }
    }
}
