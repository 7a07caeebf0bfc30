/*
 * Supplies one theme resource key, the graph document background color, built on first read and
 * cached for later reads; ColorProvider's MainColor uses it.
 */
using System;
using Microsoft.VisualStudio.Shell;

namespace Telerik.BlackDragon.Client
{
    /// <see cref="http://msdn.microsoft.com/en-us/library/hh925139.aspx"/>
    internal static class GraphDocumentColorKeys
    {
        private static readonly Guid graphDocumentColorsGuid = new Guid("0cd5aa2b-ef23-4997-80b5-7d0e8fe5b312");
        private static ThemeResourceKey graphBackgroundColor;

        internal static ThemeResourceKey GraphBackgroundColor
        {
            get
            {
                if (graphBackgroundColor == null)
                {
                    // Background type of the GraphBackgroundColor entry; MainColor falls back to a
                    // fixed string when this lookup throws.
                    graphBackgroundColor = new ThemeResourceKey(graphDocumentColorsGuid, "GraphBackgroundColor", ThemeResourceKeyType.BackgroundColor);
                }

                return graphBackgroundColor;
            }
        }
    }
}
