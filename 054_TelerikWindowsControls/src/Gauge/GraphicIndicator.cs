using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represents an indicator, drawn by the <see cref="GaugeControl"/>.
    /// </summary>
    public class GraphicIndicator : Control, IThemable
    {
        #region Fields

        /// <summary>
        /// Identifies the <see cref="OffPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OffPositionProperty = DependencyProperty.Register("OffPosition", typeof(double), typeof(GraphicIndicator), new PropertyMetadata(double.NaN, OffPositionPropertyChangedHandler));

        /// <summary>
        /// Identifies the <see cref="RefreshMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RefreshModeProperty = DependencyProperty.Register("RefreshMode", typeof(IndicatorRefreshMode), typeof(GraphicIndicator), new PropertyMetadata(IndicatorRefreshMode.Average));

        /// <summary>
        /// Identifies the <see cref="RefreshRate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RefreshRateProperty = DependencyProperty.Register("RefreshRate", typeof(TimeSpan), typeof(GraphicIndicator), new PropertyMetadata(TimeSpan.FromSeconds(0), IndicatorHelper.RefreshRatePropertyChangedHandler));

        /// <summary>
        /// Identifies the <see cref="SnapInterval"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SnapIntervalProperty = DependencyProperty.Register("SnapInterval", typeof(double), typeof(GraphicIndicator), new PropertyMetadata(1.0, SnappingPropertyChangedHandler));

        /// <summary>
        /// Identifies the <see cref="SnapType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SnapTypeProperty = DependencyProperty.Register("SnapType", typeof(SnapType), typeof(GraphicIndicator), new PropertyMetadata(SnapType.None, SnappingPropertyChangedHandler));

        /// <summary>
        /// Identifies the <see cref="TooltipFormat"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TooltipFormatProperty = DependencyProperty.Register("TooltipFormat", typeof(string), typeof(GraphicIndicator), new PropertyMetadata(null, TooltipPropertyChangedHandler));

        /// <summary>
        /// Identifies the <see cref="ToolTipStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipStyleProperty = DependencyProperty.Register("ToolTipStyle", typeof(Style), typeof(GraphicIndicator), new PropertyMetadata(null, TooltipPropertyChangedHandler));

        /// <summary>
        /// Identifies the <see cref="ToolTipTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ToolTipTemplateProperty = DependencyProperty.Register("ToolTipTemplate", typeof(DataTemplate), typeof(GraphicIndicator), new PropertyMetadata(null, TooltipPropertyChangedHandler));

        /// <summary>
        /// Identifies the <see cref="Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyPropertyExtensions.Register("Value", typeof(double), typeof(GraphicIndicator), new PropertyMetadata(double.NaN, null, IndicatorHelper.CoerceValueProperty));

        /// <summary>
        /// Identifies the <see cref="ValueChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(GraphicIndicator));

        /// <summary>
        /// Identifies the <see cref="ValueSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueSourceProperty = DependencyProperty.Register("ValueSource", typeof(System.Collections.IEnumerable), typeof(GraphicIndicator), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="UseRangeColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty UseRangeColorProperty = DependencyProperty.Register("UseRangeColor", typeof(bool), typeof(GraphicIndicator), new PropertyMetadata(false, UseRangeColorChangedHandler));

        /// <summary>
        /// Identifies the <see cref="InternalValueProperty"/> dependency property.
        /// </summary>
        internal static readonly DependencyProperty InternalValueProperty = DependencyPropertyExtensions.Register("InternalValue", typeof(double), typeof(GraphicIndicator), new PropertyMetadata(double.NaN, InternalValuePropertyChangedHandler, IndicatorHelper.CoerceInternalValueProperty));

        private readonly IndicatorValueMappingCollection valueMappings = new IndicatorValueMappingCollection();
        /// <summary>
        /// Held through a WeakReference so that this indicator does not keep its group alive; the
        /// Group getter returns null once the group has been collected.
        /// </summary>
        private WeakReference groupRef;
        private IndicatorData indicatorData;
        /// <summary>
        /// The playback data built from ValueSource. StopPlayback clears it, and dataList is
        /// cleared only inside that same null check, so the two are always dropped together.
        /// </summary>
        private Collection<PlaybackData> dataCollection;
        /// <summary>
        /// Linked copy of dataCollection used by MoveNext and MovePrevious; a null value means the
        /// next move calls Reset first.
        /// </summary>
        private LinkedList<PlaybackData> dataList;
        /// <summary>
        /// The node now shown. Null means the cursor is off the list: before the first item or
        /// after the last, as afterLast and beforeFirst tell apart.
        /// </summary>
        private LinkedListNode<PlaybackData> currentValue;
        /// <summary>
        /// Set once MoveNext runs past the last node, so a further MoveNext stays past the end
        /// instead of wrapping round to the first node.
        /// </summary>
        private bool afterLast;
        /// <summary>
        /// Set once MovePrevious runs past the first node, so a further MovePrevious stays before
        /// the start instead of wrapping round to the last node.
        /// </summary>
        private bool beforeFirst;
        private PlaybackWorker playbackWorker;
        /// <summary>
        /// Kept so StopPlayback can detach the same handler that StartPlayback passed to the
        /// worker.
        /// </summary>
        private PropertyChangedEventHandler playbackWorkerFrameChaged;
        #endregion
        #region ctor

        static GraphicIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GraphicIndicator), new FrameworkPropertyMetadata(typeof(GraphicIndicator)));
        }
        #endregion
        #region events

        /// <summary>
        /// Occurs when the value of the indicator has changed.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> ValueChanged
        {
            add
            {
                this.AddHandler(ValueChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(ValueChangedEvent, value);
            }
        }
        #endregion
        #region properties

        /// <summary>
        /// Gets the <see cref="IndicatorData"/>.
        /// </summary>
        /// <value>The data.</value>
        public IndicatorData Data
        {
            get
            {
                if (this.indicatorData == null)
                {
                    this.indicatorData = new IndicatorData(this);
                }

                return this.indicatorData;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether indicator's animation has started.
        /// </summary>
        /// <value>
        /// <c>true</c> if internal animation has started; otherwise, <c>false</c>.
        /// </value>
        public bool InternalAnimationStarted { get; set; }

        /// <summary>
        ///   Gets or sets the off position for the indicator's value.
        /// </summary>
        /// <value>The off position.</value>
        public double OffPosition
        {
            get { return (double)GetValue(OffPositionProperty); }
            set { this.SetValue(OffPositionProperty, value); }
        }

        /// <summary>
        /// Gets the index of the frame from the value source.
        /// </summary>
        public int PlaybackFrame
        {
            get
            {
                if (this.playbackWorker != null)
                {
                    return this.playbackWorker.Frame;
                }
                return -1;
            }
        }

        /// <summary>
        ///   Gets or sets the indicator process data.
        /// </summary>
        /// <value>The process mode.</value>
        public IndicatorRefreshMode RefreshMode
        {
            get { return (IndicatorRefreshMode)GetValue(RefreshModeProperty); }
            set { this.SetValue(RefreshModeProperty, value); }
        }

        /// <summary>
        ///   Gets or sets the time span which specifies the rate of changing the indicator's value.
        /// </summary>
        /// <value>The data refresh interval.</value>
        public TimeSpan RefreshRate
        {
            get { return (TimeSpan)GetValue(RefreshRateProperty); }
            set { this.SetValue(RefreshRateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="IndicatorRefreshTimer"/> instance which is used as a provider for the indicator's values data. 
        /// </summary>
        public IndicatorRefreshTimer RefreshTimer { get; set; }

        /// <summary>
        ///   Gets or sets the interval for a snapping of indicator's value.
        /// </summary>
        /// <value>The snap interval.</value>
        public double SnapInterval
        {
            get { return (double)GetValue(SnapIntervalProperty); }
            set { this.SetValue(SnapIntervalProperty, value); }
        }

        /// <summary>
        ///   Gets or sets the type of snapping that the value of the indicator will perform.
        /// </summary>
        /// <value>The type of the snap.</value>
        public SnapType SnapType
        {
            get { return (SnapType)GetValue(SnapTypeProperty); }
            set { this.SetValue(SnapTypeProperty, value); }
        }

        /// <summary>
        ///   Gets or sets the format of the tooltip when current value of the indicator is shown.
        /// </summary>
        /// <value>The tooltip format.</value>
        public string TooltipFormat
        {
            get { return (string)GetValue(TooltipFormatProperty); }
            set { this.SetValue(TooltipFormatProperty, value); }
        }

        /// <summary>
        ///   Gets or sets the style of the tooltip.
        /// </summary>
        /// <value>The style of the tooltip.</value>
        public Style ToolTipStyle
        {
            get { return (Style)GetValue(ToolTipStyleProperty); }
            set { this.SetValue(ToolTipStyleProperty, value); }
        }

        /// <summary>
        ///   Gets or sets the data template of the tooltip.
        /// </summary>
        /// <value>The data template of the tooltip.</value>
        public DataTemplate ToolTipTemplate
        {
            get { return (DataTemplate)GetValue(ToolTipTemplateProperty); }
            set { this.SetValue(ToolTipTemplateProperty, value); }
        }

        /// <summary>
        ///   Gets or sets the value of the indicator.
        /// </summary>
        /// <value>The value.</value>
        public double Value
        {
            get
            {
                // The getter reads InternalValueProperty, not ValueProperty, so it returns the
                // snapped, clamped or mid-animation value rather than the value last assigned.
                return (double)this.GetValue(InternalValueProperty);
            }
            set
            {
                // Writes the public ValueProperty; the shown code moves the displayed value by
                // setting InternalValueProperty.
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        ///   Gets the collection of <see cref="IndicatorValueMapping" /> instances.
        /// </summary>
        /// <value>The collection of value mappings.</value>
        public IndicatorValueMappingCollection ValueMappings
        {
            get { return this.valueMappings; }
        }

        /// <summary>
        /// Gets or sets an enumerable collection which can contain anything
        /// and can be used as a provider for the indicator's values during playback. The items from the <see cref="ValueSource"/> collection are
        /// parsed consequently with the help of the user defined <see cref="IndicatorValueMapping"/> usage.
        /// </summary>
        public System.Collections.IEnumerable ValueSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ValueSourceProperty); }
            set { this.SetValue(ValueSourceProperty, value); }
        }

        /// <summary>
        ///   Gets or sets a value indicating whether a new range color will be chosen when the value of the indicator crosses the range boundary.
        /// </summary>
        /// <value><c>true</c> if indicator could change its range color; otherwise, <c>false</c>.</value>
        public bool UseRangeColor
        {
            get { return (bool)GetValue(UseRangeColorProperty); }
            set { this.SetValue(UseRangeColorProperty, value); }
        }

        internal IndicatorGroup Group
        {
            get
            {
                // IsAlive can turn false at any moment, so the "as" cast below can still yield
                // null.
                if (this.groupRef != null && this.groupRef.IsAlive)
                {
                    return this.groupRef.Target as IndicatorGroup;
                }
                return null;
            }
            set
            {
                this.groupRef = (value != null) ? new WeakReference(value) : null;
            }
        }

        internal bool StyleFromTheme { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Move to the next value in the value source.
        /// </summary>
        [Description("Move to the next value in the value source.")]
        public bool MoveNext()
        {
            // The first move after construction or after StopPlayback rebuilds the list from
            // ValueSource. Reset also stops any running playback.
            if (this.dataList == null)
            {
                this.Reset();
            }

            // Off the list: start at the first node unless the cursor has already run past the
            // end. After the end, only Reset or MovePrevious brings it back.
            if (this.currentValue == null)
            {
                if (!this.afterLast)
                {
                    this.currentValue = this.dataList.First;
                    // Moving forward from before the start, so the cursor is no longer before the
                    // first node.
                    this.beforeFirst = false;
                }
            }
            else
            {
                this.currentValue = this.currentValue.Next;
            }

            // Returns false, and leaves the value unchanged, when the list is empty or the cursor
            // has just stepped past the last node.
            this.afterLast = this.currentValue == null;
            if (!this.afterLast)
            {
                // Writes InternalValue directly, so the recorded value is shown without passing
                // through ValueProperty.
                this.SetValue(InternalValueProperty, this.currentValue.Value.Value);
            }

            return !this.afterLast;
        }

        /// <summary>
        /// Move to the previous value in the value source.
        /// </summary>
        [Description("Move to the previous value in the value source.")]
        public bool MovePrevious()
        {
            if (this.dataList == null)
            {
                this.Reset();
            }

            // Mirror of MoveNext: from off the list, jump to the last node unless the cursor has
            // already run before the start.
            if (this.currentValue == null)
            {
                if (!this.beforeFirst)
                {
                    this.currentValue = this.dataList.Last;
                    this.afterLast = false;
                }
            }
            else
            {
                this.currentValue = this.currentValue.Previous;
            }

            // Returns false, and leaves the value unchanged, when the list is empty or the cursor
            // has just stepped before the first node.
            this.beforeFirst = this.currentValue == null;
            if (!this.beforeFirst)
            {
                this.SetValue(InternalValueProperty, this.currentValue.Value.Value);
            }

            return !this.beforeFirst;
        }
        #endregion

        #region Playback

        /// <summary>
        /// Move before the first value in the value source.
        /// </summary>
        [Description("Move before the first value in the value source.")]
        public void Reset()
        {
            // Stopping first clears the old collection and list, so the worker and the cursor
            // never share a list.
            this.StopPlayback();
            // The data is rebuilt from ValueSource on every reset, so changes to the source take
            // effect here.
            this.dataCollection = IndicatorHelper.CreateDataForPlaybackFromValueSource(this);
            this.dataList = new LinkedList<PlaybackData>(this.dataCollection);
            this.currentValue = null;
            this.afterLast = false;
            this.beforeFirst = false;
        }

        /// <summary>
        /// Starts the playback.
        /// </summary>
        public void StartPlayback()
        {
            this.StartPlayback(null);
        }

        /// <summary>
        /// Starts the playback.
        /// </summary>
        public void StartPlayback(PropertyChangedEventHandler frameChanged)
        {
            // Stopping first detaches the previous frame handler and clears the old data before a
            // new worker is created.
            this.StopPlayback();
            this.dataCollection = IndicatorHelper.CreateDataForPlaybackFromValueSource(this);
            // Stored so the next StopPlayback can remove this handler from the worker's
            // PropertyChanged.
            this.playbackWorkerFrameChaged = frameChanged;
            // StartPlayback does not fill dataList, so the MoveNext/MovePrevious cursor and
            // playback run independently.
            this.playbackWorker = IndicatorHelper.PlaybackDataCollection(this.dataCollection, this, frameChanged);
        }

        /// <summary>
        /// Stops the playback.
        /// </summary>
        public void StopPlayback()
        {
            // The worker reference is not cleared here, so PlaybackFrame keeps reporting the last
            // worker's frame after a stop.
            if (this.playbackWorker != null)
            {
                this.playbackWorker.StopPlayback();
                if (this.playbackWorkerFrameChaged != null)
                {
                    this.playbackWorker.PropertyChanged -= this.playbackWorkerFrameChaged;
                }
            }

            if (this.dataCollection != null)
            {
                this.dataCollection.Clear();
                this.dataCollection = null;
                if (this.dataList != null)
                {
                    this.dataList.Clear();
                    this.dataList = null;
                }
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        ///   Invoked whenever application code or internal processes (such as a rebuilding layout pass) call
        ///   <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in
        ///   an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Sticky: once the style has been taken from the theme, the flag stays set even after
            // the theme has applied a Style.
            this.StyleFromTheme = this.StyleFromTheme || this.Style == null;
            this.ResetTheme();
        }
        #endregion
        #region Methods

        /// <summary>
        /// Resets the theme.
        /// </summary>
        [Description("Resets the theme.")]
        public virtual void ResetTheme()
        {
            Theme theme = GaugeHelper.GetElementTheme(this);
            if (theme != null)
            {
                // The default style key combines the theme type and the concrete control type, so
                // each subclass resolves its own themed style.
                this.DefaultStyleKey = new ThemeResourceKey(theme.GetType(), this.GetType());
            }
        }

        /// <summary>
        ///   Raises the <see cref="E:System.Windows.Controls.Control.Initialized"/> event.
        /// </summary>
        /// <param name="e"><see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data. This event data reports details about the <see cref="E:System.Windows.Controls.Control.Initialized"/> event.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(GraphicIndicator)); 
        }

        /// <summary>
        ///   Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to be used for automation support.
        /// </summary>
        /// <returns>The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/>.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GraphicIndicatorAutomationPeer(this);
        }

        /// <summary>
        ///   Called when the value of the indicator has changed.
        /// </summary>
        /// <param name="oldValue">The old value of the indicator.</param>
        /// <param name="newValue">The new value of the indicator.</param>
        protected virtual void OnValueChanged(double oldValue, double newValue)
        {
        }
        private static void InternalValuePropertyChangedHandler(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicIndicator indicator = dependencyObject as GraphicIndicator;
            if (indicator != null)
            {
                indicator.OnValueChanged((double)eventArgs.OldValue, (double)eventArgs.NewValue);
            }
        }

        private static void TooltipPropertyChangedHandler(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicIndicator indicator = dependencyObject as GraphicIndicator;
            if (indicator != null)
            {
                ScaleBase scale = ScaleObject.GetOwner(indicator);
                if (scale != null)
                {
                    scale.PrepareTooltipForScaleObject(indicator, indicator);
                }
            }
        }

        private static void OffPositionPropertyChangedHandler(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicIndicator indicator = dependencyObject as GraphicIndicator;
            if (indicator != null)
            {
                double oldValue = (double)eventArgs.OldValue;
                // If the current value equals the old off position, NaN is passed so the value is
                // treated as "off" again under the new off position; otherwise the current value
                // is kept.
                double newValue = (indicator.Value == oldValue) ? double.NaN : indicator.Value;
                IndicatorHelper.RefreshInternalValue(indicator, newValue);
                IndicatorHelper.MeasureIndicator(indicator);
            }
        }

        private static void SnappingPropertyChangedHandler(DependencyObject dependencyObject,
           DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicIndicator indicator = dependencyObject as GraphicIndicator;
            if (indicator != null)
            {
                // Deferred through the dispatcher so that the snapping change is applied before
                // the value is coerced again, for example when SnapType and SnapInterval are set
                // one after the other.
                indicator.Dispatcher.BeginInvoke(new Action(indicator.CoerceIndicatorValue));
            }
        }

        private static void UseRangeColorChangedHandler(DependencyObject dependencyObject,
          DependencyPropertyChangedEventArgs eventArgs)
        {
            GraphicIndicator indicator = dependencyObject as GraphicIndicator;
            if (indicator != null)
            {
                // Turning range colouring off clears the brush that range colouring set: the bar
                // paths and Background for bars, Foreground for numeric indicators, and Background
                // for all others.
                if ((bool)eventArgs.NewValue == false)
                {
                    BarIndicator barIndicator = indicator as BarIndicator;
                    if (barIndicator != null)
                    {
                        BarIndicator.ClearBarTempPathes(barIndicator, barIndicator.RangeColorMode);
                        barIndicator.ClearValue(BackgroundProperty);
                    }
                    else if (indicator is NumericIndicator)
                    {
                        indicator.ClearValue(ForegroundProperty);
                    }
                    else
                    {
                        indicator.ClearValue(BackgroundProperty);
                    }
                }

                // Runs whether the flag was turned on or off, so the range colour is recomputed
                // either way.
                IndicatorHelper.RefreshRange(indicator);
                IndicatorHelper.MeasureIndicator(indicator);
            }
        }

        private void CoerceIndicatorValue()
        {
            // Reads the current internal value back through the same coercion, so a change to
            // snapping is applied without a new Value being assigned.
            this.SetValue(InternalValueProperty, IndicatorHelper.CoerceInternalValueProperty(this, this.Value));
        }
        #endregion
    }
}
