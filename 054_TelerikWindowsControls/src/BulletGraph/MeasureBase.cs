using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Telerik.Windows;

namespace Telerik.Windows.Controls.BulletGraph
{
    /// <summary>
    /// A base to the visible intent measure switched by the parent;
    /// Requires <see cref="Value" />, <see cref="Brush" />.
    /// </summary>
    public abstract class MeasureBase : InheritanceContextPropagator, System.ComponentModel.INotifyPropertyChanged, IProvideMeasureValue, IRequireRange
    {
        /// <summary>
        /// Identifies the <see cref="Brush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.Register("Brush", typeof(Brush), typeof(MeasureBase), new PropertyMetadata(BrushPropertyChanged));
        
        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(MeasureBase), new PropertyMetadata(double.NaN, ValuePropertyChanged));
        
        /// <summary>
        /// These names are passed in PropertyChanged so listeners can tell Brush and Value apart.
        /// </summary>
        internal const string BrushPropertyName = "Brush";
        internal const string ValuePropertyName = "Value";        
        /// <summary>
        /// Set by the owning container through IRequireRange; null until a range is given.
        /// </summary>
        private AutoRange range;

        /// <summary>
        /// Occurs when a property of a derived class changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the Brush
        /// </summary>
        /// <value>
        /// The <see cref="Brush" />.
        /// </value>
        [Description("Gets or sets the Brush")]
        public Brush Brush
        {
            get { return (Brush)this.GetValue(MeasureBase.BrushProperty); }
            set { this.SetValue(MeasureBase.BrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Value
        /// </summary>
        /// <value>
        /// The value as <see cref="double"/>.
        /// </value>
        [Description("Gets or sets the Value")]
        public double Value
        {
            // Value defaults to NaN, so a measure with no value set has no number to place.
            get { return (double)this.GetValue(MeasureBase.ValueProperty); }
            set { this.SetValue(MeasureBase.ValueProperty, value); }
        }

        AutoRange IRequireRange.Range
        {
            get
            {
                return this.range;
            }
            set
            {
                // Only a different instance raises OnRangeChanged; setting the same range again
                // does nothing.
                if (this.range == value)
                {
                    return;
                }
                this.range = value;

                this.OnRangeChanged();
            }
        }

        /// <summary>
        /// Raises the PropertyChanged event
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is read twice; nothing guards against it being removed between the check
            // and the call.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Called when the range changed.
        /// </summary>
        protected virtual void OnRangeChanged()
        {
            //Nothing to do - Derived class should implement if needed
        }

        /// <summary>
        /// Called when the value changed.
        /// </summary>
        protected virtual void OnValueChanged()
        {
            //Nothing to do - Derived class should implement if needed
        }

        private static void BrushPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as MeasureBase).OnPropertyChanged(MeasureBase.BrushPropertyName);
        }

        private static void ValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MeasureBase control = sender as MeasureBase;

            // Listeners are told first, then the derived class reacts through OnValueChanged.
            control.OnPropertyChanged(MeasureBase.ValuePropertyName);
            control.OnValueChanged();
        }
    }
}
