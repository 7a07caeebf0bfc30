/*
 * Measures how wide candidate time-bar labels would render by temporarily writing each label into
 * the PeriodSpan behind the first realized child and measuring that child. It also passes every
 * pixels-per-tick change on to the owning TimeBarBase's ViewManager, so the view manager works at
 * the same scale the panel computed in UpdateScroll.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.TimeBar
{
    public class LabelMeasurementPanel : VirtualizingTimeBarPanel, ISupportLabelMeasurement
    {
        private static readonly Size InfinitySize = new Size(Double.PositiveInfinity, Double.PositiveInfinity);

        /// <summary>
        /// Each row of labelTable is one set of labels, and each row's result is the widest
        /// DesiredSize.Width among its columns. For example, if a row's labels measure 20 and 55,
        /// the result for that row is 55. Returns null when no child has been realized yet.
        /// </summary>
        double[] ISupportLabelMeasurement.MeasureLabels(string[,] labelTable)
        {
            if (labelTable == null)
            {
                throw new ArgumentNullException("labelTable");
            }

            if (this.InternalChildren.Count == 0)
            {
                return null;
            }

            FrameworkElement first = this.InternalChildren[0] as FrameworkElement;
            PeriodSpan span = first.DataContext as PeriodSpan;
            double[] result = new double[labelTable.GetLength(0)];

            for (int i = 0; i < labelTable.GetLength(0); i++)
            {
                List<double> list = new List<double>();
                for (int j = 0; j < labelTable.GetLength(1); j++)
                {
                    span.Label = labelTable[i, j];
                    // Measuring at zero first changes the constraint, so the next measure at
                    // infinity really runs again and reflects the new label rather than a cached
                    // result.
                    first.Measure(new Size(0, 0));
                    first.Measure(LabelMeasurementPanel.InfinitySize);
                    list.Add(first.DesiredSize.Width);
                }

                result[i] = list.Max();
            }

            return result;
        }

        protected override void OnPixelsPerTickChanged(double oldValue, double newValue)
        {
            // Base handling runs first, then the parent's view manager is given the new scale.
            base.OnPixelsPerTickChanged(oldValue, newValue);

            var parent = this.GetParent<TimeBarBase>();
            parent.ViewManager.PixelsPerTick = newValue;
        }

        [Conditional("DEBUG")]
        private static void TestResult(IEnumerable<double> result)
        {
        }
    }
}
