/*
 * Describes one scale tick label as a data object. Its font, foreground, format and multiplier
 * properties are usually bound to the owning scale. Its FormattedValue is kept current by a
 * binding from the attached ScaleObject.Value through LabelFormatConverter. Changing Format or
 * Multiplier rebuilds that binding, so the text is reformatted with the new settings. An indexer
 * formats the value with any format string, and Data exposes the label itself, with
 * RaiseDataPropertyChanged telling listeners to refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.ComponentModel;

namespace Telerik.Windows.Controls.Gauge
{
    public class TickLabel : DependencyObject, IScaleObjectWithTooltip, INotifyPropertyChanged
    {
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(TickLabel), new PropertyMetadata(null));

        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TickLabel), new PropertyMetadata(null));

        public static readonly DependencyProperty FontStretchProperty = DependencyProperty.Register("FontStretch", typeof(FontStretch), typeof(TickLabel), new PropertyMetadata(null));

        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(TickLabel), new PropertyMetadata(null));

        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(TickLabel), new PropertyMetadata(null));

        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TickLabel), new PropertyMetadata(null));

        /// <summary>
        /// The default format shows no decimals. Its change handler, shared with Multiplier,
        /// rebuilds the FormattedValue binding.
        /// </summary>
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string), typeof(TickLabel), new PropertyMetadata("{0:F0}", FormatChangedHandler));

        /// <summary>
        /// Filled by the converter binding from RebindValueProperty. A direct set would be replaced
        /// the next time that binding is rebuilt.
        /// </summary>
        public static readonly DependencyProperty FormattedValueProperty = DependencyProperty.Register("FormattedValue", typeof(string), typeof(TickLabel), new PropertyMetadata(null));

        /// <summary>
        /// The multiplier scales the value before formatting. For example, a value of 25 with
        /// Multiplier 2 and the default format reads "50".
        /// </summary>
        public static readonly DependencyProperty MultiplierProperty = DependencyProperty.Register("Multiplier", typeof(double), typeof(TickLabel), new PropertyMetadata((double)1, FormatChangedHandler));

        public static readonly DependencyProperty UseRangeColorProperty = DependencyProperty.Register("UseRangeColor", typeof(bool), typeof(TickLabel), new PropertyMetadata(false));

        /// <summary>
        /// One converter instance is shared by every label. Each binding passes its own label as
        /// the parameter.
        /// </summary>
        private static readonly LabelFormatConverter converter = new LabelFormatConverter();

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns the label itself, so bindings that go through Data reach the label's own
        /// properties.
        /// </summary>
        public DependencyObject Data
        {
            get
            {
                return this;
            }
        }

        public FontFamily FontFamily
        {
            get { return (FontFamily)this.GetValue(FontFamilyProperty); }
            set { this.SetValue(FontFamilyProperty, value); }
        }

        public double FontSize
        {
            get { return (double)this.GetValue(FontSizeProperty); }
            set { this.SetValue(FontSizeProperty, value); }
        }

        public FontStretch FontStretch
        {
            get { return (FontStretch)this.GetValue(FontStretchProperty); }
            set { this.SetValue(FontStretchProperty, value); }
        }

        public FontStyle FontStyle
        {
            get { return (FontStyle)this.GetValue(FontStyleProperty); }
            set { this.SetValue(FontStyleProperty, value); }
        }

        public FontWeight FontWeight
        {
            get { return (FontWeight)this.GetValue(FontWeightProperty); }
            set { this.SetValue(FontWeightProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)this.GetValue(ForegroundProperty); }
            set { this.SetValue(ForegroundProperty, value); }
        }

        public string Format
        {
            get { return (string)this.GetValue(FormatProperty); }
            set { this.SetValue(FormatProperty, value); }
        }

        public string FormattedValue
        {
            get { return (string)this.GetValue(FormattedValueProperty); }
            set { this.SetValue(FormattedValueProperty, value); }
        }

        public double Multiplier
        {
            get { return (double)this.GetValue(MultiplierProperty); }
            set { this.SetValue(MultiplierProperty, value); }
        }

        public bool UseRangeColor
        {
            get { return (bool)this.GetValue(UseRangeColorProperty); }
            set { this.SetValue(UseRangeColorProperty, value); }
        }

        /// <exclude/>
        public object this[string formatString]
        {
            // Formatting for the indexer is delegated to ScaleObjectDataConverter with the given
            // format string.
            get { return ScaleObjectDataConverter.GetFormattedValue(this, formatString); }
        }

        public void RaiseDataPropertyChanged()
        {
            // Announces only Data. Since Data is the label itself, listeners bound through it can
            // refresh any of its values.
            if (this.PropertyChanged != null)
            {
                var args = new System.ComponentModel.PropertyChangedEventArgs("Data");
                this.PropertyChanged(this, args);
            }
        }

        internal void RebindValueProperty()
        {
            // The binding is parsed from markup so its path can name the attached
            // ScaleObject.Value property through a namespace prefix.
            Binding bindingObject = XamlReader.Parse(
                                    "<Binding " +
                                                "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" " +
                                                "xmlns:gauges=\"clr-namespace:Telerik.Windows.Controls.Gauge;assembly=Telerik.Windows.Controls.DataVisualization\" " +
                                                "Path=\"(gauges:ScaleObject.Value)\" />") as Binding;
            bindingObject.Source = this;
            bindingObject.Converter = converter;
            // Passing the label lets the converter read Format and Multiplier when it converts.
            // Changing them does not touch the bound source value, which is why
            // FormatChangedHandler rebinds to force a fresh conversion.
            bindingObject.ConverterParameter = this;
            // Setting a binding replaces any earlier one on FormattedValue, so repeated rebinds do
            // not stack.
            BindingOperations.SetBinding(this, FormattedValueProperty, bindingObject);
        }

        /// <summary>
        /// Rebuilding the binding reruns the converter with the new settings. For example,
        /// switching Format from "{0:F0}" to "{0:F1}" turns "50" into "50.0" in a culture that uses
        /// a period.
        /// </summary>
        private static void FormatChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var tickLabel = source as TickLabel;

            if (tickLabel != null)
            {
                tickLabel.RebindValueProperty();
            }
        }
    }
}
