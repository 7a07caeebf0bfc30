/*
 * A band of a bullet graph whose Value is its upper bound. QualitativeRangeContainer lays bands
 * end to end by handing each one the running offset. The resulting offset and length are exposed
 * through ISupportsBarArrange for BarStackPanel.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.BulletGraph
{
    public class QualitativeRange : MeasureBaseControl, ISupportsBarArrange
    {
        private double length;
        private double offset;

        double ISupportsBarArrange.Length
        {
            get
            {
                return this.length;
            }
        }

        double ISupportsBarArrange.Offset
        {
            get
            {
                return this.offset;
            }
        }

        static QualitativeRange()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QualitativeRange), new FrameworkPropertyMetadata(typeof(QualitativeRange)));
        }

        public QualitativeRange()
        {
        }

        #region Internal methods

        /// <summary>
        /// Stores newOffset, sets the length to the flattened Value minus that offset, and returns
        /// it so the caller can add it to the next band's offset. On 0 to 100, values 30, 70 and
        /// NaN give lengths 30, 40 and 30. With no range, 0 is returned and both fields keep their
        /// old values.
        /// </summary>
        internal double CalculateLength(double newOffset)
        {
            AutoRange range = ((IRequireRange)this).Range;
            if (range == default(AutoRange))
            {
                return 0;
            }

            this.offset = newOffset;

            double tempValue = this.Value;

            // A band without a value extends to the end of the axis.
            if (double.IsNaN(this.Value))
            {
                tempValue = range.ActualMaxValue;
            }

            // Values outside the range give length 0; a value below the offset gives a negative
            // length, for which BarStackPanel returns an empty rectangle.
            if (range.Contains(tempValue))
            {
                tempValue = range.Flatten(tempValue);
                this.length = tempValue - this.offset;
            }
            else
            {
                this.length = 0;
            }

            return this.length;
        }
        #endregion

        #region OnInitialized

        /// <summary> Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.
        /// </summary>
        [System.ComponentModel.Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(QualitativeRange));
        }

        #endregion

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new QualitativeRangeAutomationPeer(this);
        }
    }
}
