/*
 * Builds a WPF resource dictionary of light-theme colors and brushes keyed by Telerik
 * VisualStudio2013 resource keys, and fills it once from the constructor. Each value is decoded
 * from a signed long by ColorFromLongValue, wrapped in a SolidColorBrush for brush keys, frozen
 * when freezable and then stored under its key. The three quality brushes share the strong color's
 * RGB and differ only in alpha.
 */
using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Telerik.BlackDragon.Client.Theme
{
    public class LightThemeResourceDictionary : ResourceDictionary
    {
        public LightThemeResourceDictionary()
        {
            this.Initialize();
        }

        private void Initialize()
        {
            // This key holds a Color rather than a brush; Color is not Freezable, so
            // FreezeAndSetResource stores it without freezing.
            FreezeAndSetResource(this, VisualStudio2013ResourceKey.DefaultForegroundColor, ColorFromLongValue(-14803426L));

            FreezeAndSetResource(this, VisualStudio2013ResourceKey.AccentBrush, new SolidColorBrush(ColorFromLongValue(-16745780L)));
            FreezeAndSetResource(this, VisualStudio2013ResourceKey.AccentMainBrush, new SolidColorBrush(ColorFromLongValue(-13395457L)));
            FreezeAndSetResource(this, VisualStudio2013ResourceKey.AccentDarkBrush, new SolidColorBrush(ColorFromLongValue(-16745780L)));

            FreezeAndSetResource(this, VisualStudio2013ResourceKey.ValidationBrush, new SolidColorBrush(ColorFromLongValue(-52429L)));
            FreezeAndSetResource(this, VisualStudio2013ResourceKey.BasicBrush, new SolidColorBrush(ColorFromLongValue(-3354917L)));

            FreezeAndSetResource(this, VisualStudio2013ResourceKey.SemiBasicBrush, new SolidColorBrush(ColorFromLongValue(1724698331L)));

            FreezeAndSetResource(this, VisualStudio2013ResourceKey.PrimaryBrush, new SolidColorBrush(ColorFromLongValue(-1118478L)));

            // Kept in a local so that StrongBrush and the three quality brushes use exactly the
            // same RGB.
            Color strongBrushColor = ColorFromLongValue(-9342607L);
            FreezeAndSetResource(this, VisualStudio2013ResourceKey.StrongBrush, new SolidColorBrush(strongBrushColor));

            FreezeAndSetResource(this, VisualStudio2013ResourceKey.QualityPoorBrush, new SolidColorBrush(strongBrushColor));
            // Alpha 153 of 255 is 60% opacity and 76 is about 30%, while the poor brush keeps the
            // strong color's own alpha.
            FreezeAndSetResource(this, VisualStudio2013ResourceKey.QualitySatisfactoryBrush, new SolidColorBrush(TransformAlpha(strongBrushColor, 153)));
            FreezeAndSetResource(this, VisualStudio2013ResourceKey.QualityGoodBrush, new SolidColorBrush(TransformAlpha(strongBrushColor, 76)));

            FreezeAndSetResource(this, VisualStudio2013ResourceKey.AlternativeBrush, new SolidColorBrush(ColorFromLongValue(-657931L)));
            FreezeAndSetResource(this, VisualStudio2013ResourceKey.SelectedBrush, new SolidColorBrush(ColorFromLongValue(-1L)));
            FreezeAndSetResource(this, VisualStudio2013ResourceKey.SemiSelectedBrush, new SolidColorBrush(ColorFromLongValue(-14803426L)));
            FreezeAndSetResource(this, VisualStudio2013ResourceKey.MouseOverBrush, new SolidColorBrush(ColorFromLongValue(-3547403L)));

            FreezeAndSetResource(this, VisualStudio2013ResourceKey.ComplementaryBrush, new SolidColorBrush(ColorFromLongValue(-2368026L)));
            FreezeAndSetResource(this, VisualStudio2013ResourceKey.MainBrush, new SolidColorBrush(ColorFromLongValue(-1L)));
            FreezeAndSetResource(this, VisualStudio2013ResourceKey.HeaderBrush, new SolidColorBrush(ColorFromLongValue(-16745780L)));
            FreezeAndSetResource(this, VisualStudio2013ResourceKey.MarkerBrush, new SolidColorBrush(ColorFromLongValue(-14803426L)));
        }

        /// <summary>
        /// Freezing makes a brush read-only and usable from any thread. Assigning through the
        /// indexer replaces any existing entry for the key instead of throwing.
        /// </summary>
        private static void FreezeAndSetResource(ResourceDictionary resourceDictioanry, object key, object resource)
        {
            var freezable = resource as Freezable;
            if (freezable != null)
            {
                freezable.Freeze();
            }

            resourceDictioanry[key] = resource;
        }

        private static Color ColorFromLongValue(long colorValue)
        {
            // The byte casts keep only the low 8 bits, so the sign bits above bit 31 of a negative
            // long are dropped, and a 32-bit ARGB value written as a signed number decodes the
            // same as its unsigned form. For example, 0x7F112233 gives A 0x7F, R 0x11, G 0x22 and
            // B 0x33.
            var alpha = (byte)(colorValue >> 24);
            var red = (byte)((colorValue & 0x00FF0000) >> 16);
            var green = (byte)((colorValue & 0x0000FF00) >> 8);
            var blue = (byte)(colorValue & 0x000000FF);

            return Color.FromArgb(alpha, red, green, blue);
        }

        private static Color TransformAlpha(Color baseColor, byte alpha)
        {
            // Color is a struct passed by value, so only this copy changes and the caller's
            // strongBrushColor keeps its alpha.
            baseColor.A = alpha;
            return baseColor;
        }
    }
}
