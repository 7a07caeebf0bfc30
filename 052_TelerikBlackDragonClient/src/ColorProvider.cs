/*
 * Maps each abstract color the client asks for onto the current Visual Studio theme, exported as
 * one shared composition part for IColorProvider. Every color property asks TryGetColor for one or
 * two theme keys in a fixed order. When every lookup yields null, it parses a fixed ARGB string
 * instead. No color is stored: each read queries the shell again, so after a theme switch the
 * ThemeChanged handler hooked in the constructor raises ColorsChanged, and consumers re-read the
 * properties to pick up the new values.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Media;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.BlackDragon.Client.Filtering;
using Telerik.BlackDragon.Client.Logging;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// The themed provider of Visual Studio 2013 and later; 050's ColorProvider is the one of Visual Studio 2012,
    /// so one provider is composed per version.
    /// </summary>
    [Export(typeof(IColorProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [PartMetadata(VSVersionCompositionConstants.MetadataName, VisualStudioVersions.VS12)]
    internal sealed partial class ColorProvider : IColorProvider
    {
        /// <summary>
        /// Shell interface passed to every themed lookup; the as cast leaves it null when the
        /// global service does not implement IVsUIShell5.
        /// </summary>
        private readonly IVsUIShell5 shell;

        public ColorProvider()
        {
            this.shell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell5;

            // Hooked for the object's lifetime; each theme change reaches RaiseColorsChanged,
            // which forwards it to ColorsChanged subscribers.
            VSColorTheme.ThemeChanged += this.RaiseColorsChanged;
        }

        /// <summary>
        /// Assigned by composition after the constructor runs; TryGetColor uses it only when a
        /// lookup throws.
        /// </summary>
        [Import]
        public ILogger Logger
        {
            get;
            set;
        }

        public Color AccentColor
        {
            get
            {
                // Two keys are tried before the fixed fallback: the focused combo box border
                // first, then the mouse-over separator color.
                var comboBoxFocusedBorderColor = this.TryGetColor(EnvironmentColorKeys.ComboBoxFocusedBorderColor);
                if (comboBoxFocusedBorderColor.HasValue)
                {
                    return comboBoxFocusedBorderColor.Value;
                }

                var comboBoxButtonMouseOverSeparatorColor = this.TryGetColor(EnvironmentColorKeys.ComboBoxButtonMouseOverSeparatorColor);
                if (comboBoxButtonMouseOverSeparatorColor.HasValue)
                {
                    return comboBoxButtonMouseOverSeparatorColor.Value;
                }

                // TryGetColor yields null only after an exception, so this fallback means both
                // lookups failed.
                return (Color)ColorConverter.ConvertFromString("#FF007ACC");
            }
        }

        public Color AccentDarkColor
        {
            get
            {
                // Single key, the platform's combo box selection color, and otherwise the same
                // fixed string that AccentColor uses.
                var selectedColor = this.TryGetColor(EnvironmentColors.ComboBoxSelectionColorKey);
                if (selectedColor.HasValue)
                {
                    return selectedColor.Value;
                }

                return (Color)ColorConverter.ConvertFromString("#FF007ACC");
            }
        }

        public Color AccentMainColor
        {
            get
            {
                var color = this.TryGetColor(NewProjectDialogColorKeys.ContentSelectedColor);
                if (color.HasValue)
                {
                    return color.Value;
                }

                return (Color)ColorConverter.ConvertFromString("#FF3399FF");
            }
        }

        public Color AlternativeColor
        {
            get
            {
                var color = this.TryGetColor(CiderColorKeys.CommandColor);
                if (color.HasValue)
                {
                    return color.Value;
                }

                return (Color)ColorConverter.ConvertFromString("#FFF5F5F5");
            }
        }

        public Color BasicColor
        {
            get
            {
                var basicColor = this.TryGetColor(NewProjectDialogColorKeys.WonderbarTreeInactiveSelectedColor);
                if (basicColor.HasValue)
                {
                    return basicColor.Value;
                }

                return (Color)ColorConverter.ConvertFromString("#FFCCCEDB");
            }
        }

        public Color ComplementaryColor
        {
            get
            {
                var complementaryColor = this.TryGetColor(NewProjectDialogColorKeys.TextBoxMouseOverBorderColor);
                if (complementaryColor.HasValue)
                {
                    return complementaryColor.Value;
                }

                return (Color)ColorConverter.ConvertFromString("#FFDBDDE6");
            }
        }

        public Color DefaultForegroundColor
        {
            get
            {
                // Same key and fallback as MarkerColor, so the two resolve identically.
                return MarkerColor;
            }
        }

        public Color HeaderColor
        {
            get
            {
                // The NavigateTo accent border is preferred; the header mouse-down color is the
                // second choice before the fixed fallback.
                var navigateToColor = this.TryGetColor(NavigateToColorKeys.ResultListAccentBorderColor);
                if (navigateToColor.HasValue)
                {
                    return navigateToColor.Value;
                }

                var headerColor = this.TryGetColor(HeaderColorKeys.MouseDownColor);
                if (headerColor.HasValue)
                {
                    return headerColor.Value;
                }

                return (Color)ColorConverter.ConvertFromString("#FF007ACC");
            }
        }

        public Color MainColor
        {
            get
            {
                var mainColor = this.TryGetColor(GraphDocumentColorKeys.GraphBackgroundColor);
                if (mainColor.HasValue)
                {
                    return mainColor.Value;
                }

                return (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
            }
        }

        public Color MarkerColor
        {
            get
            {
                var contentColor = this.TryGetColor(NewProjectDialogColorKeys.ContentTextColor);
                if (contentColor.HasValue)
                {
                    return contentColor.Value;
                }

                return (Color)ColorConverter.ConvertFromString("#FF1E1E1E");
            }
        }

        public Color MouseOverColor
        {
            get
            {
                var color = this.TryGetColor(CiderColorKeys.HyperLinkMouseOverColor);
                if (color.HasValue)
                {
                    return color.Value;
                }

                return (Color)ColorConverter.ConvertFromString("#FFC9DEF5");
            }
        }

        public Color PrimaryColor
        {
            get
            {
                var backgroundColor = this.TryGetColor(NewProjectDialogColorKeys.BackgroundColor);
                if (backgroundColor.HasValue)
                {
                    return backgroundColor.Value;
                }

                return (Color)ColorConverter.ConvertFromString("#FFEEEEF2");
            }
        }

        public Color SelectedColor
        {
            get
            {
                var contentColor = this.TryGetColor(NewProjectDialogColorKeys.ContentSelectedTextColor);
                if (contentColor.HasValue)
                {
                    return contentColor.Value;
                }

                // Second choice after the New Project dialog's selected-text foreground; this key
                // comes from the platform's EnvironmentColors class, not from the local
                // EnvironmentColorKeys.
                var accentBorderColor = this.TryGetColor(EnvironmentColors.AccentBorderColorKey);
                if (accentBorderColor.HasValue)
                {
                    return accentBorderColor.Value;
                }

                return (Color)ColorConverter.ConvertFromString("#FFCCCEDB");
            }
        }

        public Color SemiBasicColor
        {
            get
            {
                // Keeps BasicColor's RGB and sets alpha to 102 of 255, about 40% opacity; with the
                // fallback #FFCCCEDB this gives #66CCCEDB. BasicColor is read three times here, so
                // each call runs three lookups.
                return Color.FromArgb(102, this.BasicColor.R, this.BasicColor.G, this.BasicColor.B);
            }
        }

        public Color StrongColor
        {
            get
            {
                var checkBoxTextColor = this.TryGetColor(NewProjectDialogColorKeys.CheckBoxTextColor);
                if (checkBoxTextColor.HasValue)
                {
                    return checkBoxTextColor.Value;
                }

                return (Color)ColorConverter.ConvertFromString("#FF717171");
            }
        }

        public Color ValidationColor
        {
            get
            {
                var validationColor = this.TryGetColor(EnvironmentColors.ClassDesignerUnresolvedTextColorKey);
                if (validationColor.HasValue)
                {
                    return validationColor.Value;
                }

                return (Color)ColorConverter.ConvertFromString("#FFFF3333");
            }
        }

        /// <summary>
        /// Raised on each theme change with the ThemeChangedEventArgs as its arguments; subscribers
        /// re-read colors because none are kept.
        /// </summary>
        public event EventHandler ColorsChanged;

        /// <summary>
        /// Wraps the platform lookup so that a failure costs a logged exception, not a crash. The
        /// result is null only when the call threw, and the caller then moves on to its next key or
        /// fallback.
        /// </summary>
        private Color? TryGetColor(ThemeResourceKey key)
        {
            try
            {
                return VsColors.GetThemedWPFColor(this.shell, key);
            }
            catch (Exception ex)
            {
                this.Logger.LogSilently(ex);
            }

            return null;
        }

        private void RaiseColorsChanged(ThemeChangedEventArgs e)
        {
            // Copying the delegate to a local keeps a subscriber removed on another thread,
            // between the null check and the call, from causing a null invocation.
            var colorsChanged = this.ColorsChanged;
            if (colorsChanged != null)
            {
                colorsChanged(this, e);
            }
        }
    }
}
