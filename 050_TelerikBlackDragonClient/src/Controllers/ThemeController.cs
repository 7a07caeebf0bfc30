/*
 * Copies colors from an injected color provider into the static VisualStudio2013 palette, once at
 * construction and again on every ColorsChanged event, so controls drawn from that palette follow
 * the provider's current colors.
 */
using System;
using System.ComponentModel.Composition;
using static Telerik.Windows.Controls.VisualStudio2013Palette;

namespace Telerik.BlackDragon.Client.Controllers
{
    internal sealed class ThemeController : IController
    {
        private readonly IColorProvider colorProvider;

        /// <summary>
        /// Built by composition with the provider supplied. Subscribing before the first
        /// UpdateColors call catches later changes, and the immediate call applies the colors the
        /// provider already holds.
        /// </summary>
        [ImportingConstructor]
        public ThemeController(IColorProvider colorProvider)
        {
            this.colorProvider = colorProvider;
            this.colorProvider.ColorsChanged += OnColorProviderColorsChanged;
            UpdateColors();
        }

        private void OnColorProviderColorsChanged(object sender, EventArgs e)
        {
            UpdateColors();
        }

        private void UpdateColors()
        {
            // Each palette color takes the provider property of the same name. The palette is
            // static, so these assignments reach every user of it, and any palette color not
            // listed here keeps its earlier value.
            Palette.AccentColor = colorProvider.AccentColor;
            Palette.AccentDarkColor = colorProvider.AccentDarkColor;
            Palette.AccentMainColor = colorProvider.AccentMainColor;
            Palette.AlternativeColor = colorProvider.AlternativeColor;
            Palette.BasicColor = colorProvider.BasicColor;
            Palette.ComplementaryColor = colorProvider.ComplementaryColor;
            Palette.DefaultForegroundColor = colorProvider.DefaultForegroundColor;
            Palette.HeaderColor = colorProvider.HeaderColor;
            Palette.MainColor = colorProvider.MainColor;
            Palette.MarkerColor = colorProvider.MarkerColor;
            Palette.MouseOverColor = colorProvider.MouseOverColor;
            Palette.PrimaryColor = colorProvider.PrimaryColor;
            Palette.SelectedColor = colorProvider.SelectedColor;
            Palette.SemiBasicColor = colorProvider.SemiBasicColor;
            Palette.StrongColor = colorProvider.StrongColor;
            Palette.ValidationColor = colorProvider.ValidationColor;
        }
    }
}
