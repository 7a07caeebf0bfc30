namespace Telerik.Windows.Controls.Gauge
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Threading;

    /// <summary>
    /// Represents data used for <see cref="GraphicIndicator"/>
    /// </summary>
    public class IndicatorData : DependencyObject, IScaleObjectWithTooltip, INotifyPropertyChanged
    {
        /// <summary>
        /// Identifies the <see cref="Name"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(IndicatorData), null);

        /// <summary>
        /// Identifies the <see cref="OffPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OffPositionProperty =
            DependencyProperty.Register("OffPosition", typeof(double), typeof(IndicatorData), new PropertyMetadata(double.NaN));

        /// <summary>
        /// Identifies the <see cref="RefreshMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RefreshModeProperty =
            DependencyProperty.Register(
            "RefreshMode", typeof(IndicatorRefreshMode), typeof(IndicatorData), new PropertyMetadata(IndicatorRefreshMode.Average));

        /// <summary>
        /// Identifies the <see cref="RefreshRate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RefreshRateProperty =
            DependencyProperty.Register(
            "RefreshRate", typeof(TimeSpan), typeof(IndicatorData), new PropertyMetadata(TimeSpan.FromSeconds(0)));

        /// <summary>
        /// Identifies the <see cref="SnapInterval"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SnapIntervalProperty =
            DependencyProperty.Register("SnapInterval", typeof(double), typeof(IndicatorData), new PropertyMetadata(1.0));

        /// <summary>
        /// Identifies the <see cref="SnapType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SnapTypeProperty =
            DependencyProperty.Register("SnapType", typeof(SnapType), typeof(IndicatorData), new PropertyMetadata(Telerik.Windows.Controls.Gauge.SnapType.None));

        /// <summary>
        /// Identifies the <see cref="UseRangeColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UseRangeColorProperty =
            DependencyProperty.Register("UseRangeColor", typeof(bool), typeof(IndicatorData), new PropertyMetadata(false));

        /// <summary>
        /// Backing field for the custom add and remove accessors, so that handlers are combined
        /// with a compare-and-swap loop instead of a lock.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="IndicatorData" /> class.
        /// </summary>
        /// <param name="indicator">The indicator to which the data belongs.</param>
        public IndicatorData(GraphicIndicator indicator)
        {
            // Each setting is bound one-way to the indicator, so this object mirrors the indicator
            // and needs no change handlers of its own.
            this.SetupBinding(IndicatorData.NameProperty, indicator, "Name");
            this.SetupBinding(IndicatorData.OffPositionProperty, indicator, "OffPosition");
            this.SetupBinding(IndicatorData.RefreshModeProperty, indicator, "RefreshMode");
            this.SetupBinding(IndicatorData.RefreshRateProperty, indicator, "RefreshRate");
            this.SetupBinding(IndicatorData.SnapIntervalProperty, indicator, "SnapInterval");
            this.SetupBinding(IndicatorData.SnapTypeProperty, indicator, "SnapType");
            this.SetupBinding(IndicatorData.UseRangeColorProperty, indicator, "UseRangeColor");
            // Value is bound through the ScaleObject attached property rather than a property
            // declared here, so formatting code reads it the same way as for other scale objects.
            this.SetupBinding(ScaleObject.ValueProperty, indicator, "Value");
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // The loop retries until no other thread replaced the delegate between the read
                // and the swap, so a concurrent subscription is never lost.
                PropertyChangedEventHandler expectedHandler;
                PropertyChangedEventHandler propertyChanged = this.propertyChanged;
                do
                {
                    expectedHandler = propertyChanged;
                    PropertyChangedEventHandler combinedHandler = (PropertyChangedEventHandler)Delegate.Combine(expectedHandler, value);
                    // CompareExchange returns the field's previous value; if that differs from the
                    // snapshot, another thread changed it and the combine is redone.
                    propertyChanged = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, combinedHandler, expectedHandler);
                }
                while (propertyChanged != expectedHandler);
            }

            remove
            {
                PropertyChangedEventHandler expectedHandler;
                PropertyChangedEventHandler propertyChanged = this.propertyChanged;
                do
                {
                    expectedHandler = propertyChanged;
                    // Removing a handler that was never added leaves the delegate unchanged, and
                    // the swap still succeeds.
                    PropertyChangedEventHandler reducedHandler = (PropertyChangedEventHandler)Delegate.Remove(expectedHandler, value);
                    propertyChanged = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref this.propertyChanged, reducedHandler, expectedHandler);
                }
                while (propertyChanged != expectedHandler);
            }
        }
		
        /// <summary>
        /// Gets the target object.
        /// </summary>
        public DependencyObject Data
        {
            get
            {
                // Returns itself so bindings with the path Data.X reach these properties, and
                // raising PropertyChanged for Data refreshes all of them together.
                return this;
            }
        }
     
        /// <summary>
        /// Gets or sets the Name
        /// </summary>
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OffPosition
        /// </summary>
        public double OffPosition
        {
            get { return (double)GetValue(OffPositionProperty); }
            set { SetValue(OffPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the RefreshMode
        /// </summary>
        public IndicatorRefreshMode RefreshMode
        {
            get { return (IndicatorRefreshMode)GetValue(RefreshModeProperty); }
            set { SetValue(RefreshModeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the RefreshRate
        /// </summary>
        public TimeSpan RefreshRate
        {
            get { return (TimeSpan)GetValue(RefreshRateProperty); }
            set { SetValue(RefreshRateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the SnapInterval
        /// </summary>
        public double SnapInterval
        {
            get { return (double)GetValue(SnapIntervalProperty); }
            set { SetValue(SnapIntervalProperty, value); }
        }

        /// <summary>
        /// Gets or sets the SnapType
        /// </summary>
        public SnapType SnapType
        {
            get { return (SnapType)GetValue(SnapTypeProperty); }
            set { SetValue(SnapTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the UseRangeColor
        /// </summary>
        public bool UseRangeColor
        {
            get { return (bool)GetValue(UseRangeColorProperty); }
            set { SetValue(UseRangeColorProperty, value); }
        }

        /// <summary>
        /// Gets the formatted value for the specified format string.
        /// </summary>		
        public object this[string formatString]
        {
            get
            {
                // The indexer lets a binding path carry a format string in brackets; the value is
                // formatted on each read and nothing is cached.
                return ScaleObjectDataConverter.GetFormattedValue(this, formatString);
            }
        }
        
#region INotifyPropertyChanged Members

        /// <summary>
        /// Raises the PropertyChanged event for the Data property.
        /// </summary>
        public void RaiseDataPropertyChanged()
        {
            // The delegate is read from the field twice, so a handler removed on another thread
            // between the check and the call can still run or can leave a null to invoke.
            if (this.propertyChanged != null)
            {
                // The event is raised for Data, not for a single property, so everything bound
                // through Data re-reads, including formatted values.
                PropertyChangedEventArgs e = new PropertyChangedEventArgs("Data");
                this.propertyChanged(this, e);
            }
        }

#endregion

        private void SetupBinding(DependencyProperty property, GraphicIndicator indicator, string propertyPath)
		{
			Binding binding = new Binding(propertyPath);
			binding.Source = indicator;
			BindingOperations.SetBinding(this, property, binding);
		}
	}
}
