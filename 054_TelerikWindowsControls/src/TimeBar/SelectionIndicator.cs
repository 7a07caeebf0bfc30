/*
 * A time-bar control marking a selected period. It registers its own default style and, when its
 * interval changes, asks the Panel found by GetParent to re-measure so layout follows the new
 * interval.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.TimeBar
{
    public class SelectionIndicator : PeriodSpanControlAdapter
    {
        static SelectionIndicator()
        {
            // Keys the default style to this type rather than the base adapter.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectionIndicator), new FrameworkPropertyMetadata(typeof(SelectionIndicator)));
        }

        public SelectionIndicator()
        {
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(SelectionIndicator));
        }

        protected override void OnIntervalChanged()
        {
            base.OnIntervalChanged();
            // Base handling runs first, then the parent panel is re-measured.
            this.InvalidatePanel();
        }

        private void InvalidatePanel()
        {
            System.Windows.Controls.Panel parent = this.GetParent<System.Windows.Controls.Panel>();

            // Without a Panel parent there is nothing to invalidate.
            if (parent != null)
            {
                parent.InvalidateMeasure();
            }
        }
    }
}
