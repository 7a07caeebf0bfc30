using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.ComponentModel;
namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represents an object on an axis scale.
    /// </summary>
    public class TickMark : DependencyObject, IScaleObjectWithTooltip, INotifyPropertyChanged {
		#region INotifyPropertyChanged

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion
	
		/// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.Gauge.TickMark.Background" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register(
            "Background",
            typeof(Brush),
			typeof(TickMark),
            new PropertyMetadata(new SolidColorBrush(Colors.White)));
       
        /// <summary>
        /// Gets or sets a value that indicates the fill Brush of the TickMark for a scale of any kind.
        /// </summary>
        public Brush Background
        {
            // Defaults to a white brush when neither a binding nor a local value sets it.
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        /// <summary>
        /// Gets the data of the TickMark object.
        /// </summary>
        public DependencyObject Data
        {
            // Returns the tick itself, so data templates and formatting read its own properties.
            get { return this; }
        }

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.Gauge.TickMark.Stroke" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register(
            "Stroke",
            typeof(Brush),
            typeof(TickMark),
            new PropertyMetadata(new SolidColorBrush(Colors.White)));    
        
        /// <summary>
        /// Gets or sets a value that indicates the stroke Brush of the scale TickMark.
        /// </summary>
        public Brush Stroke
        {
            // Defaults to a white brush when neither a binding nor a local value sets it.
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.Gauge.TickMark.StrokeThickness" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            "StrokeThickness",
            typeof(double),
            typeof(TickMark),
            new PropertyMetadata((double)0));               

        /// <summary>
        /// Gets or sets a value that indicates the width of the scale TickMark.
        /// </summary>
        public double StrokeThickness
        {
            // Defaults to 0, so the outline is drawn with no width until a value or binding sets
            // it.
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the type of the TickMark.
        /// </summary>
        public TickType Type
        {
            // A plain CLR property: changing it raises no notification and does not reselect the
            // template of a tick already shown.
            get;
            set;
        }

        /// <summary>
        /// Identifies the <see cref="P:Telerik.Windows.Controls.Gauge.TickMark.UseRangeColor" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty UseRangeColorProperty = DependencyProperty.Register(
            "UseRangeColor",
            typeof(bool),
            typeof(TickMark),
            new PropertyMetadata(false));
       

        /// <summary>
        /// Gets or sets a boolean indicating whether to use the color of the RadialRange if the TickMark is contained in one or more RadialRange objects.
        /// </summary>
        public bool UseRangeColor
        {
            // Defaults to false, so the tick keeps its own brushes unless this is enabled.
            get { return (bool)GetValue(UseRangeColorProperty); }
            set { SetValue(UseRangeColorProperty, value); }           
        }

        /// <summary>
        /// Obtains the data of the TickMark object using the corresponding format string and/or format provider. 
        /// </summary>
        public object this[string formatString]
        {
            // Indexer that lets bindings use a format string as the index to get the tick's value
            // as formatted text.
            get { return ScaleObjectDataConverter.GetFormattedValue(this, formatString); }
        }

        /// <summary>
        /// Raises the PropertyChanged event for the Data property to update all dependent controls.
        /// </summary>
        public void RaiseDataPropertyChanged() {
            // Raises only a change of Data, which makes bindings on Data or the format indexer
            // re-read the tick.
            if (this.PropertyChanged != null) {
                PropertyChangedEventArgs e = new System.ComponentModel.PropertyChangedEventArgs("Data");
                this.PropertyChanged(this, e);
            }
        }
    }
}
