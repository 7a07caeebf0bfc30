/*
 * Describes one row or column of a member-based heat map: the item property that cell values are
 * read from, the header text, and the colorizer that turns those values into colors. Each
 * dependency property's change callback raises PropertyChanged with the property's name, so an
 * owner can observe edits through INotifyPropertyChanged. ValuePath defaults to an empty string,
 * and the colorizer defaults to a relative two-stop gradient created in the constructor.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <exclude/>
    public sealed class MemberMapping : Telerik.Windows.InheritanceContextPropagator, INotifyPropertyChanged
    {
        /// <exclude/>
        public static readonly DependencyProperty ValuePathProperty =
            DependencyProperty.Register("ValuePath", typeof(string), typeof(MemberMapping),
            new PropertyMetadata(string.Empty, ValuePathPropertyChanged));

        /// <exclude/>
        public static readonly DependencyProperty ColorizerProperty =
            DependencyProperty.Register("Colorizer", typeof(HeatMapColorizer), typeof(MemberMapping),
            new PropertyMetadata(null, ColorizerPropertyChanged));

        /// <exclude/>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(MemberMapping),
            new PropertyMetadata(null, HeaderPropertyChanged));

        /// <summary>
        /// Names reported through PropertyChanged; they match the names the dependency properties
        /// are registered under.
        /// </summary>
        private const string ValuePathPropertyName = "ValuePath";

        private const string ColorizerPropertyName = "Colorizer";

        private const string HeaderPropertyName = "Header";

        /// <exclude/>
        [Description("Gets or sets the name of the property of the underlying item, which determines the value of a cell in the HeatMapColorGrid.")]
        public string ValuePath
        {
            get { return (string)this.GetValue(ValuePathProperty); }
            set { this.SetValue(ValuePathProperty, value); }
        }

        /// <exclude/>
        [Description("Gets or sets the row-header (or column-header) text.")]
        public string Header
        {
            get { return (string)this.GetValue(HeaderProperty); }
            set { this.SetValue(HeaderProperty, value); }
        }

        /// <exclude/>
        [Description("Gets or sets the colorizer. The colorizer is accountable for selecting a color for a cell, based on the cell's value.")]
        public HeatMapColorizer Colorizer
        {
            get { return (HeatMapColorizer)this.GetValue(ColorizerProperty); }
            set { this.SetValue(ColorizerProperty, value); }
        }

        /// <exclude/>
        public MemberMapping()
        {
            // Gives each new mapping its own colorizer instance, scaled between the current
            // minimum and maximum. Setting it raises PropertyChanged for Colorizer, but no handler
            // can be attached yet.
            this.Colorizer = new HeatMapValueGradientColorizer
            {
                IsAbsolute = false,
                GradientStops = new GradientStopCollection
                {
                    new GradientStop { Offset = 0d, Color = Color.FromArgb(255, 255, 196, 92) },
                    new GradientStop { Offset = 1d, Color = Color.FromArgb(255, 237, 69, 6) }
                }
            };
        }

        private static void ValuePathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var mapping = (MemberMapping)sender;
            mapping.RaisePropertyChanged(ValuePathPropertyName);
        }

        private static void ColorizerPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Reassigning the same colorizer instance raises no notification.
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            var mapping = (MemberMapping)sender;
            mapping.RaisePropertyChanged(ColorizerPropertyName);
        }

        private static void HeaderPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var mapping = (MemberMapping)sender;
            mapping.RaisePropertyChanged(HeaderPropertyName);
        }

        /// <exclude/>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void RaisePropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
