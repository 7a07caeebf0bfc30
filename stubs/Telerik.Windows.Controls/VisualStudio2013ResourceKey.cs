// Stand-in for the VisualStudio2013 theme's resource keys: one key per color and brush of the theme's palette, under
// which a resource dictionary (050's LightThemeResourceDictionary) sets the values the theme's controls look up.
using System.Windows;

namespace Telerik.Windows.Controls
{
    /// <summary>The keys of the VisualStudio2013 theme's colors and brushes.</summary>
    public static class VisualStudio2013ResourceKey
    {
        public static readonly ResourceKey DefaultForegroundColor = Key("DefaultForegroundColor");

        public static readonly ResourceKey AccentBrush = Key("AccentBrush");

        public static readonly ResourceKey AccentMainBrush = Key("AccentMainBrush");

        public static readonly ResourceKey AccentDarkBrush = Key("AccentDarkBrush");

        public static readonly ResourceKey ValidationBrush = Key("ValidationBrush");

        public static readonly ResourceKey BasicBrush = Key("BasicBrush");

        public static readonly ResourceKey SemiBasicBrush = Key("SemiBasicBrush");

        public static readonly ResourceKey PrimaryBrush = Key("PrimaryBrush");

        public static readonly ResourceKey StrongBrush = Key("StrongBrush");

        public static readonly ResourceKey QualityPoorBrush = Key("QualityPoorBrush");

        public static readonly ResourceKey QualitySatisfactoryBrush = Key("QualitySatisfactoryBrush");

        public static readonly ResourceKey QualityGoodBrush = Key("QualityGoodBrush");

        public static readonly ResourceKey AlternativeBrush = Key("AlternativeBrush");

        public static readonly ResourceKey SelectedBrush = Key("SelectedBrush");

        public static readonly ResourceKey SemiSelectedBrush = Key("SemiSelectedBrush");

        public static readonly ResourceKey MouseOverBrush = Key("MouseOverBrush");

        public static readonly ResourceKey ComplementaryBrush = Key("ComplementaryBrush");

        public static readonly ResourceKey MainBrush = Key("MainBrush");

        public static readonly ResourceKey HeaderBrush = Key("HeaderBrush");

        public static readonly ResourceKey MarkerBrush = Key("MarkerBrush");

        private static ResourceKey Key(string name)
        {
            return new ComponentResourceKey(typeof(VisualStudio2013ResourceKey), name);
        }
    }
}
