/*
 * Makes the slider act as a scrollbar whose own Visibility follows the ScrollBarVisibility setting
 * and, in Auto mode, the current selection. A change of ScrollBarVisibility and a change of
 * Selection both lead to the same method that recomputes Visibility, so the two inputs can change
 * in any order and the result stays consistent.
 */
using System.ComponentModel;
using Telerik.Windows.Automation.Peers;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Timeline
{
    /// <summary>
    /// Represents the scrollbar of the <see cref="RadTimeline" />.
    /// </summary>
    public class TimelineScrollBar : RadSlider
    {
        /// <summary>
        /// Identifies the <see cref="ScrollBarVisibility" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollBarVisibilityProperty = DependencyProperty.Register(
            "ScrollBarVisibility",
            typeof(ScrollBarVisibility),
            typeof(TimelineScrollBar),
            new PropertyMetadata(
                ScrollBarVisibility.Disabled,
                new PropertyChangedCallback(OnScrollBarVisibilityChanged)));

        /// <summary>
        /// Gets or sets a value that indicates whether this scrollBar should be displayed.
        /// </summary>
        [Description("Gets or sets a value that indicates whether this scrollBar should be displayed.")]
        [Category("Behavior")]
        public ScrollBarVisibility ScrollBarVisibility
        {
            get
            {
                return (ScrollBarVisibility)this.GetValue(ScrollBarVisibilityProperty);
            }
            set
            {
                this.SetValue(ScrollBarVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Spreads the selection over the whole Minimum to Maximum range. Under Auto, a full-range
        /// selection is the case that leaves the bar collapsed.
        /// </summary>
        internal void ResetScollBarSelection()
        {
            this.Selection = new SelectionRange<double>(this.Minimum, this.Maximum);
        }

        /// <summary>
        /// Called when the Selection property changes.
        /// </summary>
        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            // Runs after the base handling, so the visibility check sees the selection that was
            // just applied.
            this.UpdateScrollBarVisibility();
        }

        private static void OnScrollBarVisibilityChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TimelineScrollBar scrollBar = sender as TimelineScrollBar;
            scrollBar.UpdateScrollBarVisibility();
        }

        /// <summary>
        /// Visible always shows the bar. Auto shows it only when the selection leaves part of the
        /// range uncovered. Disabled, Hidden and any other value collapse it instead of hiding it,
        /// so it takes up no layout space.
        /// </summary>
        private void UpdateScrollBarVisibility()
        {
            Visibility visibility = Visibility.Collapsed;
            if (this.ScrollBarVisibility == ScrollBarVisibility.Visible)
            {
                visibility = Visibility.Visible;
            }
            else if (this.ScrollBarVisibility == ScrollBarVisibility.Auto)
            {
                // Example: with Minimum 0 and Maximum 1, a selection of 0.2 to 0.7 shows the bar,
                // while 0 to 1 keeps it collapsed.
                if (this.SelectionStart > this.Minimum || this.SelectionEnd < this.Maximum)
                {
                    visibility = Visibility.Visible;
                }
            }

            this.Visibility = visibility;
        }
    }
}
