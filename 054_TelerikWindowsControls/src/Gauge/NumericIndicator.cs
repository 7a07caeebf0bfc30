/*
 * Shows a numeric value as a row of single-character positions laid out in a templated stack
 * panel. On each value change it formats Value times the owning scale's Multiplier with Format, in
 * the indicator's language. It then hands out the characters right-aligned, one per position, and
 * pads leftover positions with spaces. Edits to the Positions collection are mirrored into the
 * panel's children. Measuring shares the indicator's relative width among positions that have no
 * explicit width. Nothing is rendered or sized until a scale owns the indicator.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// The control template must provide a StackPanel with this name. Without it, collection edits
    /// are not mirrored and ResetPositions adds nothing, though characters are still assigned to
    /// positions.
    /// </summary>
    [TemplatePart(Name = NumericIndicator.PositionPanelName, Type = typeof(StackPanel))]
    public class NumericIndicator : GraphicIndicator
    {
        private const string PositionPanelName = "PART_PositionPanel";

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius",
                                                                                                     typeof(CornerRadius),
                                                                                                     typeof(NumericIndicator),
                                                                                                     new PropertyMetadata(
                                                                                                         new
                                                                                                             CornerRadius()));

        /// <summary>
        /// The default format shows two decimals. A change re-renders the current value at once
        /// through FormatPropertyChangedHandler.
        /// </summary>
        public static readonly DependencyProperty FormatProperty = DependencyProperty.Register("Format", typeof(string),
                                                                                               typeof(NumericIndicator),
                                                                                               new PropertyMetadata("{0:F2}",
                                                                                                                    new
                                                                                                                        PropertyChangedCallback
                                                                                                                        (
                                                                                                                        FormatPropertyChangedHandler)));

        /// <summary>
        /// The metadata default is null, but the constructor assigns each instance its own
        /// collection.
        /// </summary>
        public static readonly DependencyProperty PositionsProperty = DependencyProperty.Register("Positions",
                                                                                                  typeof(
                                                                                                      NumberPositionCollection),
                                                                                                  typeof(NumericIndicator),
                                                                                                  new PropertyMetadata(null,
                                                                                                                       new
                                                                                                                           PropertyChangedCallback
                                                                                                                           (
                                                                                                                           PositionsPropertyChangedHandler)));

        /// <summary>
        /// Caches the template part. It is fetched lazily through PositionPanel, and ResetPositions
        /// sets it back to null so it is looked up again.
        /// </summary>
        private StackPanel positionPanel;

        static NumericIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericIndicator), new FrameworkPropertyMetadata(typeof(NumericIndicator)));            
        }

        public NumericIndicator()
        {
            // Assigning through the property fires PositionsPropertyChangedHandler, which
            // subscribes to the new collection's change notifications.
            this.Positions = new NumberPositionCollection();
        }

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)this.GetValue(CornerRadiusProperty); }
            set { this.SetValue(CornerRadiusProperty, value); }
        }

        public string Format
        {
            get { return (string)this.GetValue(FormatProperty); }
            set { this.SetValue(FormatProperty, value); }
        }

        public NumberPositionCollection Positions
        {
            get { return (NumberPositionCollection)this.GetValue(PositionsProperty); }
            set { this.SetValue(PositionsProperty, value); }
        }

        internal StackPanel PositionPanel
        {
            get
            {
                // A null lookup is not cached, so the template is queried again on every access
                // until the panel exists.
                if (this.positionPanel == null)
                {
                    this.positionPanel = this.GetTemplateChild(PositionPanelName) as StackPanel;
                }

                return this.positionPanel;
            }
        }

        /// <exclude />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Rebuilds the panel from Positions, then re-renders the current value. Passing Value
            // as both old and new refreshes the display and raises ValueChanged with equal old and
            // new values.
            this.ResetPositions();
            this.OnValueChanged(this.Value, this.Value);
        }

        /// <exclude />
        public override void ResetTheme()
        {
            base.ResetTheme();

            // Positions that implement IThemable get their theme reset along with the indicator.
            foreach (var item in this.Positions)
            {
                var themable = item as IThemable;

                if (themable != null)
                {
                    themable.ResetTheme();
                }
            }
        }

        internal void ShowValue()
        {
            this.ShowValue(this.Value);
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            if (availableSize.Width >= 0 && availableSize.Height >= 0)
            {
                var scale = ScaleObject.GetOwner(this);

                if (scale != null)
                {
                    // The default width is computed once per pass and shared by every position
                    // that needs it.
                    var defaultWidth = this.GetDefaultWidth();

                    foreach (var position in this.Positions)
                    {
                        var numberPosition = position;

                        var width = ScaleObject.GetRelativeWidth(numberPosition);
                        // Writing the width back below makes it non-auto. That is why
                        // SetWidthFromParent is checked as well: it keeps such positions on the
                        // shared width in later passes.
                        width = width.IsAuto || position.SetWidthFromParent ? defaultWidth : width;

                        ScaleObject.SetRelativeWidth(numberPosition, width);

                        // The owning scale resizes the position from its relative width before the
                        // position is measured.
                        scale.ResizeObject(numberPosition);

                        numberPosition.Measure(availableSize);
                    }
                }
            }

            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Renders the characters first, then lets the scale react through ScaleObject, then raises
        /// the routed ValueChanged event.
        /// </summary>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);

            this.ShowValue(newValue);

            ScaleObject.OnValueChanged(this);

            var arg = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue, ValueChangedEvent);
            this.RaiseEvent(arg);
        }

        /// <summary>
        /// Any format change re-renders the current value so the positions match the new format.
        /// </summary>
        private static void FormatPropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var numericIndicator = source as NumericIndicator;

            if (numericIndicator != null)
            {
                numericIndicator.ShowValue();
            }
        }

        /// <summary>
        /// Moves the CollectionChanged subscription from the old collection to the new one, so a
        /// replaced collection no longer drives this indicator.
        /// </summary>
        private static void PositionsPropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var numericIndicator = source as NumericIndicator;

            if (numericIndicator != null)
            {
                var oldCollection = eventArgs.OldValue as NumberPositionCollection;
                if (oldCollection != null)
                {
                    ((INotifyCollectionChanged)oldCollection).CollectionChanged -= numericIndicator.Positions_CollectionChanged;
                }

                var newCollection = eventArgs.NewValue as NumberPositionCollection;
                if (newCollection != null)
                {
                    ((INotifyCollectionChanged)newCollection).CollectionChanged += numericIndicator.Positions_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Computes the width for positions without an explicit width. With an auto indicator
        /// width, the indicator width is split evenly in auto units. Otherwise the explicit
        /// position widths are subtracted and the remainder is split among the other positions in
        /// star units. For example, a relative width of 0.6 with four positions, one of them fixed
        /// at 0.3, leaves 0.3 over three positions, so each gets 0.1.
        /// </summary>
        private GaugeMeasure GetDefaultWidth()
        {
            var width = ScaleObject.GetRelativeWidth(this);

            var defaultWidth = new GaugeMeasure(width.Value / this.Positions.Count, GridUnitType.Auto);

            if (!width.IsAuto)
            {
                var scale = ScaleObject.GetOwner(this);

                double cellWidth = double.NaN;
                // Absolute widths can be converted to relative ones only when the scale has a
                // non-empty CellSize. Otherwise cellWidth stays NaN.
                if (scale != null && !scale.CellSize.IsEmpty)
                {
                    cellWidth = scale.CellSize.Width;
                }

                double scaleWidth = double.NaN;

                if (width.IsAbsolute)
                {
                    if (!double.IsNaN(cellWidth))
                    {
                        // Divides by the cell width to convert an absolute indicator width into
                        // cell units. For example, 60 over a cell width of 100 gives 0.6.
                        scaleWidth = (width.Value) / cellWidth;
                    }
                }
                else
                {
                    scaleWidth = width.Value;
                }

                double usedWidth = 0;
                int positionsWithAbsoluteWidth = 0;

                foreach (var position in this.Positions)
                {
                    var positionWidth = ScaleObject.GetRelativeWidth(position);

                    if (!positionWidth.IsAuto && !position.SetWidthFromParent)
                    {
                        if (positionWidth.IsAbsolute)
                        {
                            if (!double.IsNaN(cellWidth))
                            {
                                usedWidth += positionWidth.Value / cellWidth;
                            }
                        }
                        else
                        {
                            usedWidth += positionWidth.Value;
                        }

                        // Counts every position with an explicit width, including an absolute one
                        // that could not be converted and so added nothing to usedWidth.
                        positionsWithAbsoluteWidth++;
                    }
                }

                var remainingWidth = scaleWidth - usedWidth;

                // When every position has an explicit width, the even star share is used instead.
                // This also avoids dividing the remainder by zero positions.
                if (this.Positions.Count != positionsWithAbsoluteWidth)
                {
                    // An unconvertible indicator width makes remainingWidth NaN. In that case the
                    // auto-unit even split computed earlier is kept.
                    if (!double.IsNaN(remainingWidth))
                    {
                        defaultWidth = new GaugeMeasure(remainingWidth / (this.Positions.Count - positionsWithAbsoluteWidth), GridUnitType.Star);
                    }
                }
                else
                {
                    defaultWidth = new GaugeMeasure(width.Value / this.Positions.Count, GridUnitType.Star);
                }
            }

            return defaultWidth;
        }

        /// <summary>
        /// Mirrors collection edits onto the panel. Removed items are taken out, added ones are
        /// inserted at their collection index, and a Reset rebuilds the panel. Layout is then
        /// invalidated and the value re-rendered so new positions receive characters. Edits made
        /// before the panel exists are skipped here; ResetPositions picks them up in
        /// OnApplyTemplate.
        /// </summary>
        private void Positions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.PositionPanel != null)
            {
                if (e.OldItems != null)
                {
                    foreach (var item in e.OldItems)
                    {
                        var uiElement = item as UIElement;

                        if (uiElement != null)
                        {
                            this.PositionPanel.Children.Remove(uiElement);
                        }
                    }
                }

                if (e.NewItems != null)
                {
                    // Added items fill consecutive panel slots starting at NewStartingIndex. For
                    // example, two items inserted at index 1 land at panel indices 1 and 2,
                    // keeping panel order equal to collection order.
                    var position = e.NewStartingIndex;
                    foreach (NumberPosition item in e.NewItems)
                    {
                        var positionWidth = ScaleObject.GetRelativeWidth(item);
                        // An added position with an auto width is flagged to take the parent's
                        // share during measuring.
                        item.SetWidthFromParent = positionWidth.IsAuto;

                        this.PositionPanel.Children.Insert(position, item);
                        position++;
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    // A Reset carries no item lists, so the panel is rebuilt from the current
                    // collection.
                    this.ResetPositions();
                }

                this.InvalidateMeasure();

                this.OnValueChanged(this.Value, this.Value);
            }
        }

        /// <summary>
        /// Empties the panel, drops the cached panel reference so the template is queried again,
        /// and refills the panel with the positions in collection order.
        /// </summary>
        private void ResetPositions()
        {
            if (this.PositionPanel != null)
            {
                this.PositionPanel.Children.Clear();
            }

            positionPanel = null;

            if (this.PositionPanel != null)
            {
                this.PositionPanel.Children.Clear();

                foreach (var position in this.Positions)
                {
                    var positionWidth = ScaleObject.GetRelativeWidth(position);

                    // SetWidthFromParent is decided once per position, from its width when first
                    // added. MeasureOverride later overwrites that width, so it would no longer
                    // read as auto.
                    if (!position.SetWidthDetected)
                    {
                        position.SetWidthFromParent = positionWidth.IsAuto;
                        position.SetWidthDetected = true;
                    }

                    this.PositionPanel.Children.Add(position);

                    position.ResetTheme();
                }
            }
        }

        /// <summary>
        /// Fills the positions from the right: the i-th position from the end gets the i-th
        /// character from the end of the text. Positions beyond the text length get a space, and
        /// text longer than the row loses its leftmost characters. For example, 3.5 with Multiplier
        /// 1 and "{0:F2}" gives "3.50", so five positions show a space, 3, the separator, 5 and 0.
        /// </summary>
        private void ShowValue(double newValue)
        {
            var scale = ScaleObject.GetOwner(this);
            if (scale != null)
            {
                string formattedString = string.Empty;
                // The culture comes from the indicator's Language tag, so decimal separators
                // follow it rather than the thread culture.
                var cultureInfo = new System.Globalization.CultureInfo(this.Language.IetfLanguageTag);
                try
                {
                    formattedString = string.Format(cultureInfo, this.Format, newValue * scale.Multiplier);
                }
                catch // if the value is not an absolute value we can not format it in that way
                {
                    // A Format that string.Format rejects falls back to the two-decimal default.
                    formattedString = string.Format(cultureInfo, "{0:F2}", newValue * scale.Multiplier);
                }

                for (int i = 0; i < this.Positions.Count; i++)
                {
                    var position = this.Positions[this.Positions.Count - i - 1];

                    var character = i < formattedString.Length ? formattedString[formattedString.Length - i - 1] : ' ';

                    // Each character gets a new ContentPropertyBridge. Its Foreground is bound to
                    // the indicator's, so later foreground changes reach the characters without
                    // re-rendering.
                    var content = new ContentPropertyBridge();
                    content.Content = character;

                    content.Foreground = this.Foreground;
                    BindingOperations.SetBinding(content, ContentPropertyBridge.ForegroundProperty, new Binding("Foreground") { Source = this });

                    position.Content = content;
                }
            }
        }
    }
}
