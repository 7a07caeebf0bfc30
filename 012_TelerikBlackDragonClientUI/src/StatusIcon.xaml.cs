/*
 * A user control that turns an icon mode and size into the pack URI of a PNG in a Resources
 * folder. Changing IconMode or IconSize runs one shared callback that rebuilds ImageUri from both
 * values. ImageUri stores the result and has no callback of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.UI
{
    public partial class StatusIcon : UserControl
    {
        /// <summary>
        /// Both properties share OnIconPropertyChanged, so a change to either one rebuilds ImageUri
        /// from the current values of both.
        /// </summary>
        public readonly static DependencyProperty IconModeProperty = DependencyProperty.Register("IconMode", typeof(StatusIconMode), typeof(StatusIcon), new PropertyMetadata(StatusIconMode.Normal, OnIconPropertyChanged));
        public readonly static DependencyProperty IconSizeProperty = DependencyProperty.Register("IconSize", typeof(StatusIconSize), typeof(StatusIcon), new PropertyMetadata(StatusIconSize.Small, OnIconPropertyChanged));
        public readonly static DependencyProperty ImageUriProperty = DependencyProperty.Register("ImageUri", typeof(string), typeof(StatusIcon));


        public StatusIcon()
        {
            // Change callbacks do not fire for default values, so this call sets the first URI
            // from Normal and Small, ending in "Resources/Normal.png"; without it ImageUri stays
            // null until a property changes.
            UpdateImageUri();
            InitializeComponent();
        }

        public StatusIconMode IconMode
        {
            get { return (StatusIconMode)GetValue(IconModeProperty); }
            set { SetValue(IconModeProperty, value); }
        }

        public StatusIconSize IconSize
        {
            get { return (StatusIconSize)GetValue(IconSizeProperty); }
            set { SetValue(IconSizeProperty, value); }
        }

        public string ImageUri
        {
            get { return (string)GetValue(ImageUriProperty); }
            set { SetValue(ImageUriProperty, value); }
        }

        private static void OnIconPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var icon = (StatusIcon)d;
            icon.UpdateImageUri();
        }

        private void UpdateImageUri()
        {
            // Enum member names become the file name: Error with Medium gives "Error_32.png" and
            // Warning with Small gives "Warning.png", so renaming a member changes which resource
            // is loaded.
            ImageUri = string.Format("/Telerik.BlackDragon.Client.Core.UI.Windows;component/Resources/{0}{1}.png", IconMode, GetImageSizeSuffix());
        }

        private string GetImageSizeSuffix()
        {
            switch (IconSize)
            {
                case StatusIconSize.Medium:
                    return "_32";
                case StatusIconSize.Small:
                // Small, and any undefined numeric value, gets no suffix.
                default:
                    return string.Empty;
            }
        }
    }

    public enum StatusIconMode { Normal, Error, Warning }

    public enum StatusIconSize { Small, Medium }
}
