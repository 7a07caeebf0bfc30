using System;
using System.Windows.Controls;
using System.Windows;


namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents the stripline selection thumb preview.
    /// </summary>
    public class SelectionThumbPreview : PeriodSpanControlAdapter
    {
        /// <summary>
        /// Registers the default style key once per type so a theme lookup finds the template keyed
        /// by SelectionThumbPreview rather than by the base adapter.
        /// </summary>
        static SelectionThumbPreview()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SelectionThumbPreview), new FrameworkPropertyMetadata(typeof(SelectionThumbPreview)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionThumbPreview"/> class.
        /// </summary>
        public SelectionThumbPreview()
        {
        }

        /// <summary>
        /// The raise of the Initialized event.
        /// </summary>
        /// <param name="e">An EventArgs that contains no event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Set after the base call so StyleManager applies the theme style for this exact type
            // once the element is initialized.
            StyleManager.SetDefaultStyleKey(this, typeof(SelectionThumbPreview));
        }

        /// <summary>
        /// The method which is called when the Interval property is changed.
        /// </summary>
        protected override void OnIntervalChanged()
        {
            base.OnIntervalChanged();
            // A new interval changes where the preview sits, so the hosting panel must measure
            // again or the preview keeps its old position and size.
            this.InvalidatePanel();
        }

        private void InvalidatePanel()
        {
            // The preview may not be hosted in a panel yet; with no parent panel nothing is
            // invalidated.
            Panel parent = this.GetParent<Panel>();
            if (parent != null)
            {
                parent.InvalidateMeasure();
            }
        }
    }
}
