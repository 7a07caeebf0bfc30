using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;

namespace Telerik.Windows.Controls.Timeline
{
    internal static class TimelineAnnotationExtensions
    {
        /// <summary>
        /// A null or empty path clears the property, so an earlier binding or local value never
        /// lingers after the path is removed.
        /// </summary>
        public static void SetAnnotationBinding(this TimelineAnnotation annotation, DependencyProperty property, string path)
        {
            if (!String.IsNullOrEmpty(path))
            {
                // The binding has no explicit source, so it resolves against the annotation's
                // DataContext.
                annotation.SetBinding(property, new Binding(path));
            }
            else
            {
                annotation.ClearValue(property);
            }
        }

        /// <summary>
        /// A null value clears the property, so it falls back to its default, style or inherited
        /// value rather than storing null.
        /// </summary>
        public static void SetAnnotationProperty(this TimelineAnnotation annotation, DependencyProperty property, object value)
        {
            if (value != null)
            {
                // The value must match the property's type, because SetValue rejects a mismatched
                // type.
                annotation.SetValue(property, value);
            }
            else
            {
                annotation.ClearValue(property);
            }
        }
    }

    /// <summary>
    /// An annotation for an RadTimeline.
    /// </summary>
    public class TimelineAnnotation : Control
    {
        /// <summary>
        /// Gets or sets the StartDateProperty.
        /// </summary>
        public static readonly DependencyProperty StartDateProperty =
            DependencyProperty.Register("StartDate", typeof(DateTime), typeof(TimelineAnnotation), new PropertyMetadata(new PropertyChangedCallback(StartDatePropertyChanged)));

        /// <summary>
        /// Gets or sets the DurationProperty.
        /// </summary>
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(TimelineAnnotation), new PropertyMetadata(new PropertyChangedCallback(DurationPropertyChanged)));

        /// <summary>
        /// Gets or sets the ContentProperty.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(TimelineAnnotation), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the ContentTemplateProperty.
        /// </summary>
        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(TimelineAnnotation), new PropertyMetadata(null));

        /// <summary>
        /// Cached on first use by the Timeline property, so the visual tree is searched only until
        /// a parent timeline is found.
        /// </summary>
        private RadTimeline timeline;

        static TimelineAnnotation()
        {
            // Ties the default style lookup to this type, so themes can supply a template keyed by
            // TimelineAnnotation.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineAnnotation), new FrameworkPropertyMetadata(typeof(TimelineAnnotation)));
        }

        /// <summary>
        /// Initializes a new instance of the TimelineAnnotation class.
        /// </summary>
        public TimelineAnnotation()
        {
        }

        /// <summary>
        /// Gets or sets a DateTime object that identifies the position of the TimelineAnnotation on the timeline.
        /// </summary>
        [Description("Gets or sets a DateTime object that identifies the position of the TimelineAnnotation on the timeline.")]
        [TypeConverter(typeof(DateTimeTypeConverter))]
        public DateTime StartDate
        {
            get { return (DateTime)GetValue(TimelineAnnotation.StartDateProperty); }
            set { SetValue(TimelineAnnotation.StartDateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a TimeSpan object that identifies the span of the TimelineAnnotation on the timeline.
        /// </summary>
        [Description("Gets or sets a TimeSpan object that identifies the span of the TimelineAnnotation on the timeline.")]
        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(TimelineAnnotation.DurationProperty); }
            set { SetValue(TimelineAnnotation.DurationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the content of the TimelineAnnotation.
        /// </summary>
        [Description("Gets or sets the content of the TimelineAnnotation.")]
        public object Content
        {
            get { return this.GetValue(TimelineAnnotation.ContentProperty); }
            set { this.SetValue(TimelineAnnotation.ContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DataTemplate used to display the Content the TimelineAnnotation.
        /// </summary>
        [Description("Gets or sets the DataTemplate used to display the Content the TimelineAnnotation.")]
        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)this.GetValue(TimelineAnnotation.ContentTemplateProperty); }
            set { this.SetValue(TimelineAnnotation.ContentTemplateProperty, value); }
        }

        private RadTimeline Timeline
        {
            get
            {
                // A null result is not cached, so the search repeats until the annotation has a
                // RadTimeline ancestor.
                if (timeline == null)
                {
                    timeline = this.GetParent<RadTimeline>();
                }
                return timeline;
            }
        }

        /// <summary>
        /// Performs additional custom initialization.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Registers the same style key with StyleManager, so theme switching applies to
            // annotations as well.
            StyleManager.SetDefaultStyleKey(this, typeof(TimelineAnnotation));
        }

        private static void StartDatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as TimelineAnnotation;

            // Moving the start changes where the annotation sits, so the annotations panel must
            // measure and arrange again.
            item.InvalidatePanelMeasure();
        }

        private static void DurationPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = sender as TimelineAnnotation;

            // A new duration changes the annotation's width on the axis, so the panel must lay out
            // again.
            item.InvalidatePanelMeasure();
        }

        private void InvalidatePanelMeasure()
        {
            // Either may be null before the annotation is in the tree or before the template is
            // applied; the change then waits for the next layout.
            if (Timeline != null && Timeline.TimelineAnnotationsPanel != null)
            {
                Timeline.TimelineAnnotationsPanel.InvalidateMeasure();
            }
        }
    }
}
