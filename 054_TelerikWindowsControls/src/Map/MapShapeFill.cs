/*
 * Holds the fill brush and stroke settings for a map shape as dependency properties. Every
 * property is registered with its own change callback, and each callback passes its property name
 * to RaisePropertyChanged, which raises the internal PropertyChanged event with the old and new
 * values. A stroke-thickness backup lets the stroke stay the same width on screen while a
 * ScaleTransform zooms the shape. The calls go in order: BackupStrokeThickness, then any number of
 * SetStrokeThickness calls, then RestoreStrokeThickness. Clone assigns all ten property values to
 * a new instance, which starts with no thickness backup.
 */
namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Fill parameters of a shape.
    /// </summary>
    public class MapShapeFill : DependencyObject
    {
        /// <summary>
        /// Defines the FILL DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Brush), typeof(MapShapeFill), new PropertyMetadata(FillChangedHandler));

        /// <summary>
        /// Defines the STROKEDASHARRAY DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty StrokeDashArrayProperty =
            DependencyProperty.Register("StrokeDashArray", typeof(DoubleCollection), typeof(MapShapeFill), new PropertyMetadata(StrokeDashArrayChangedHandler));

        /// <summary>
        /// Defines the STROKEDASHCAP DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty StrokeDashCapProperty =
            DependencyProperty.Register("StrokeDashCap", typeof(PenLineCap), typeof(MapShapeFill), new PropertyMetadata(StrokeDashCapChangedHandler));

        /// <summary>
        /// Defines the STROKEDASHOFFSET DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty StrokeDashOffsetProperty =
            DependencyProperty.Register("StrokeDashOffset", typeof(double), typeof(MapShapeFill), new PropertyMetadata(StrokeDashOffsetChangedHandler));

        /// <summary>
        /// Defines the STROKEENDLINECAP DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty StrokeEndLineCapProperty =
            DependencyProperty.Register("StrokeEndLineCap", typeof(PenLineCap), typeof(MapShapeFill), new PropertyMetadata(StrokeEndLineCapChangedHandler));

        /// <summary>
        /// Defines the STROKELINEJOIN DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty StrokeLineJoinProperty =
            DependencyProperty.Register("StrokeLineJoin", typeof(PenLineJoin), typeof(MapShapeFill), new PropertyMetadata(StrokeLineJoinChangedHandler));

        /// <summary>
        /// Defines the STROKEMITERLIMIT DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty StrokeMiterLimitProperty =
            DependencyProperty.Register("StrokeMiterLimit", typeof(double), typeof(MapShapeFill), new PropertyMetadata(StrokeMiterLimitChangedHandler));

        /// <summary>
        /// Defines the STROKE DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(MapShapeFill), new PropertyMetadata(StrokeChangedHandler));

        /// <summary>
        /// Defines the STROKESTARTLINECAP DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty StrokeStartLineCapProperty =
            DependencyProperty.Register("StrokeStartLineCap", typeof(PenLineCap), typeof(MapShapeFill), new PropertyMetadata(StrokeStartLineCapChangedHandler));

        /// <summary>
        /// Defines the STROKETHICKNESS DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(MapShapeFill), new PropertyMetadata(StrokeThicknessChangedHandler));
        /// <summary>
        /// The stroke thickness recorded by BackupStrokeThickness; null means no backup is active.
        /// While it holds a value, SetStrokeThickness scales from this value rather than from the
        /// current StrokeThickness, so repeated scaling does not compound.
        /// </summary>
        private double? strokeThiknessBackup = null;

        /// <summary>
        /// Raised from RaisePropertyChanged for every registered property whose value changes, with
        /// the property name and the old and new values; it is not raised when no handler is
        /// attached.
        /// </summary>
        internal event EventHandler<PropertyChangingEventArgs> PropertyChanged;

        /// <summary>
        /// Gets or sets the fill.
        /// </summary>
        /// <value>The fill.</value>
        public Brush Fill
        {
            get
            {
                return (Brush)this.GetValue(FillProperty);
            }
            set
            {
                // SetValue invokes FillChangedHandler only when the effective value actually
                // changes, so assigning the same brush again raises no PropertyChanged.
                this.SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the stroke.
        /// </summary>
        /// <value>The stroke.</value>
        public Brush Stroke
        {
            get
            {
                return (Brush)this.GetValue(StrokeProperty);
            }
            set
            {
                this.SetValue(StrokeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the stroke dash array.
        /// </summary>
        /// <value>
        /// The stroke dash array.
        /// </value>
        public DoubleCollection StrokeDashArray
        {
            get
            {
                return (DoubleCollection)this.GetValue(StrokeDashArrayProperty);
            }
            set
            {
                // Only replacing the collection goes through StrokeDashArrayChangedHandler here;
                // the listener receives the old and new collection instances.
                this.SetValue(StrokeDashArrayProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the stroke dash cap.
        /// </summary>
        /// <value>
        /// The stroke dash cap.
        /// </value>
        public PenLineCap StrokeDashCap
        {
            get
            {
                return (PenLineCap)this.GetValue(StrokeDashCapProperty);
            }
            set
            {
                this.SetValue(StrokeDashCapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the stroke dash offset.
        /// </summary>
        /// <value>
        /// The stroke dash offset.
        /// </value>
        public double StrokeDashOffset
        {
            get
            {
                return (double)this.GetValue(StrokeDashOffsetProperty);
            }
            set
            {
                this.SetValue(StrokeDashOffsetProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the end line cap.
        /// </summary>
        /// <value>
        /// The end line cap.
        /// </value>
        public PenLineCap StrokeEndLineCap
        {
            get
            {
                return (PenLineCap)this.GetValue(StrokeEndLineCapProperty);
            }
            set
            {
                this.SetValue(StrokeEndLineCapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the line join.
        /// </summary>
        /// <value>
        /// The line join.
        /// </value>
        public PenLineJoin StrokeLineJoin
        {
            get
            {
                return (PenLineJoin)this.GetValue(StrokeLineJoinProperty);
            }
            set
            {
                this.SetValue(StrokeLineJoinProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the stroke miter limit.
        /// </summary>
        /// <value>
        /// The stroke miter limit.
        /// </value>
        public double StrokeMiterLimit
        {
            get
            {
                return (double)this.GetValue(StrokeMiterLimitProperty);
            }
            set
            {
                this.SetValue(StrokeMiterLimitProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the start line cap.
        /// </summary>
        /// <value>
        /// The start line cap.
        /// </value>
        public PenLineCap StrokeStartLineCap
        {
            get
            {
                return (PenLineCap)this.GetValue(StrokeStartLineCapProperty);
            }
            set
            {
                this.SetValue(StrokeStartLineCapProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the width of the stroke.
        /// </summary>
        /// <value>The width of the stroke.</value>
        public double StrokeThickness
        {
            get
            {
                // While a backup is active, this returns the scaled thickness written by
                // SetStrokeThickness, not the value the caller originally set.
                return (double)this.GetValue(StrokeThicknessProperty);
            }
            set
            {
                // A value set while a backup is active is overwritten by the next
                // SetStrokeThickness or RestoreStrokeThickness, because both work from the stored
                // backup rather than from this value.
                this.SetValue(StrokeThicknessProperty, value);
            }
        }

        /// <summary>
        /// Creates a clone of this instance.
        /// </summary>
        public MapShapeFill Clone()
        {
            // Each assignment goes through the clone's property setters, so change callbacks fire
            // on the new instance. Nothing is subscribed to its PropertyChanged yet, so no events
            // reach listeners.
            MapShapeFill clone = new MapShapeFill()
            {
                Fill = this.Fill,
                Stroke = this.Stroke,
                StrokeDashArray = this.StrokeDashArray,
                StrokeDashCap = this.StrokeDashCap,
                StrokeDashOffset = this.StrokeDashOffset,
                StrokeEndLineCap = this.StrokeEndLineCap,
                StrokeLineJoin = this.StrokeLineJoin,
                StrokeMiterLimit = this.StrokeMiterLimit,
                StrokeStartLineCap = this.StrokeStartLineCap,
                StrokeThickness = this.StrokeThickness
            };

            // The clone has no active thickness backup. Calling SetStrokeThickness on it does
            // nothing until BackupStrokeThickness is called on the clone itself.
            return clone;
        }

        /// <summary>
        /// Records the thickness only once. A second call while a backup is active keeps the first
        /// value, so the unscaled width is not replaced by an already-scaled one.
        /// </summary>
        internal void BackupStrokeThickness()
        {
            if (!this.strokeThiknessBackup.HasValue)
            {
                this.strokeThiknessBackup = this.StrokeThickness;
            }
        }

        /// <summary>
        /// Writes the recorded thickness back and clears the backup; this raises a StrokeThickness
        /// change. It does nothing if no backup is active.
        /// </summary>
        internal void RestoreStrokeThickness()
        {
            if (this.strokeThiknessBackup.HasValue)
            {
                this.StrokeThickness = this.strokeThiknessBackup.Value;
                // Clearing the backup ends scaling mode: later SetStrokeThickness calls do nothing
                // until BackupStrokeThickness is called again.
                this.strokeThiknessBackup = null;
            }
        }

        /// <summary>
        /// Divides the backed-up thickness by the scale factor so the stroke keeps about the same
        /// on-screen width as the transform grows or shrinks. It does nothing without an active
        /// backup.
        /// </summary>
        internal void SetStrokeThickness(ScaleTransform scaleTransform)
        {
            if (this.strokeThiknessBackup.HasValue)
            {
                // When zoomed in (ScaleX of 1 or more) the larger axis scale is used; otherwise
                // the smaller one. For example, ScaleX 2 and ScaleY 3 give 3, ScaleX 0.5 and
                // ScaleY 0.25 give 0.25, and ScaleX 1.5 and ScaleY 0.5 give 1.5.
                double actualScale = scaleTransform.ScaleX >= 1 ? Math.Max(scaleTransform.ScaleX, scaleTransform.ScaleY) : Math.Min(scaleTransform.ScaleX, scaleTransform.ScaleY);
                // A zero or negative scale would divide by zero or give a negative width, so the
                // thickness is left unchanged.
                if (actualScale > 0)
                {
                    // With a backup of 6 and a scale of 3 the thickness becomes 2; with a scale of
                    // 0.25 it becomes 24. This raises a StrokeThickness change each time the value
                    // differs.
                    this.StrokeThickness = this.strokeThiknessBackup.Value / actualScale;
                }
            }
        }

        /// <summary>
        /// Each change handler below passes the name of its own property to RaisePropertyChanged,
        /// and that string must match the name registered for the property so that listeners can
        /// tell the properties apart.
        /// </summary>
        private static void FillChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RaisePropertyChanged(source, "Fill", eventArgs);
        }

        /// <summary>
        /// The shared body of all ten change callbacks. It repackages the dependency-property
        /// change as PropertyChangingEventArgs and raises PropertyChanged on the instance that
        /// changed.
        /// </summary>
        private static void RaisePropertyChanged(DependencyObject source, string propertyName, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapShapeFill fill = source as MapShapeFill;
            // Skips both sources that are not a MapShapeFill and instances with no subscribers, so
            // no event args are allocated when nobody is listening.
            if (fill != null && fill.PropertyChanged != null)
            {
                PropertyChangingEventArgs args = new PropertyChangingEventArgs()
                {
                    PropertyName = propertyName,
                    OldValue = eventArgs.OldValue,
                    NewValue = eventArgs.NewValue
                };
                // The event is raised synchronously, within the SetValue call that caused the
                // change, so handlers run before the setter returns.
                fill.PropertyChanged(fill, args);
            }
        }

        private static void StrokeDashArrayChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RaisePropertyChanged(source, "StrokeDashArray", eventArgs);
        }

        private static void StrokeDashCapChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RaisePropertyChanged(source, "StrokeDashCap", eventArgs);
        }

        private static void StrokeDashOffsetChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RaisePropertyChanged(source, "StrokeDashOffset", eventArgs);
        }

        private static void StrokeEndLineCapChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RaisePropertyChanged(source, "StrokeEndLineCap", eventArgs);
        }

        private static void StrokeLineJoinChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RaisePropertyChanged(source, "StrokeLineJoin", eventArgs);
        }

        private static void StrokeMiterLimitChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RaisePropertyChanged(source, "StrokeMiterLimit", eventArgs);
        }

        private static void StrokeChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RaisePropertyChanged(source, "Stroke", eventArgs);
        }

        private static void StrokeStartLineCapChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RaisePropertyChanged(source, "StrokeStartLineCap", eventArgs);
        }

        private static void StrokeThicknessChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // StrokeThickness changes made by SetStrokeThickness and RestoreStrokeThickness also
            // come through here, so listeners are told about zoom-driven thickness updates as
            // well.
            RaisePropertyChanged(source, "StrokeThickness", eventArgs);
        }
    }
}
