/*
 * A shared colour provider exported as IColorProvider and tagged with part metadata that names a
 * Visual Studio target version. Each colour property reads the static VisualStudio2013Palette on
 * every access, so it reflects whichever preset is loaded at that moment. The constructor loads
 * the Dark preset, so that preset takes effect when the container first creates the single shared
 * instance.
 */
namespace Telerik.BlackDragon.Client.Services
{
    using System.ComponentModel.Composition;
    using System.Windows.Media;
    using Telerik.BlackDragon.Client.Filtering;
    using Telerik.Windows.Controls;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [PartMetadata("VisualStudioTargetVersion", VisualStudioVersions.VS11)]
    [Export(typeof(IColorProvider))]
    internal sealed class ColorProvider : IColorProvider
    {
        public event System.EventHandler ColorsChanged;

        /// <summary>
        /// No value is cached here. A LoadPreset call made elsewhere changes what every one of
        /// these properties returns.
        /// </summary>
        public Color AccentColor { get { return VisualStudio2013Palette.Palette.AccentColor; } }

        public Color AccentDarkColor { get { return VisualStudio2013Palette.Palette.AccentDarkColor; } }

        public Color AccentMainColor { get { return VisualStudio2013Palette.Palette.AccentMainColor; } }

        public Color AlternativeColor { get { return VisualStudio2013Palette.Palette.AlternativeColor; } }

        public Color BasicColor { get { return VisualStudio2013Palette.Palette.BasicColor; } }

        public Color ComplementaryColor { get { return VisualStudio2013Palette.Palette.ComplementaryColor; } }

        public Color DefaultForegroundColor { get { return VisualStudio2013Palette.Palette.DefaultForegroundColor; } }

        public Color HeaderColor { get { return VisualStudio2013Palette.Palette.HeaderColor; } }

        public Color MainColor { get { return VisualStudio2013Palette.Palette.MainColor; } }

        public Color MarkerColor { get { return VisualStudio2013Palette.Palette.MarkerColor; } }

        public Color MouseOverColor { get { return VisualStudio2013Palette.Palette.MouseOverColor; } }

        public Color PrimaryColor { get { return VisualStudio2013Palette.Palette.PrimaryColor; } }

        public Color SelectedColor { get { return VisualStudio2013Palette.Palette.SelectedColor; } }

        public Color SemiBasicColor { get { return VisualStudio2013Palette.Palette.SemiBasicColor; } }

        public Color StrongColor { get { return VisualStudio2013Palette.Palette.StrongColor; } }

        public Color ValidationColor { get { return VisualStudio2013Palette.Palette.ValidationColor; } }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorProvider"/> class.
        /// </summary>
        public ColorProvider()
        {
            // This changes the static palette itself, so the effect reaches beyond this object to
            // anything else that reads the same palette.
            VisualStudio2013Palette.LoadPreset(VisualStudio2013Palette.ColorVariation.Dark);
        }
    }
}
