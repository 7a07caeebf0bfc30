/*
 * Supplies the theme resource key for the header mouse-down color, built on first read and cached;
 * ColorProvider's HeaderColor uses it as its second choice.
 */
using System;
using Microsoft.VisualStudio.Shell;

namespace Telerik.BlackDragon.Client
{
    /// <see cref="http://msdn.microsoft.com/en-us/library/ff492114.aspx"/>
    internal static class HeaderColorKeys
    {
        private static readonly Guid headerColorsGuid = new Guid("4997f547-1379-456e-b985-2f413cdfa536");
        private static ThemeResourceKey mouseDownColor;

        internal static ThemeResourceKey MouseDownColor
        {
            get
            {
                if (mouseDownColor == null)
                {
                    // Created once; later reads return this cached key.
                    mouseDownColor = new ThemeResourceKey(headerColorsGuid, "MouseDown", ThemeResourceKeyType.BackgroundColor);
                }

                return mouseDownColor;
            }
        }
    }
}
