namespace Telerik.Windows.Controls.Timeline
{
    using System.Collections.Generic;
    using System.Windows;
    using Telerik.Windows.Automation.Peers;
    using Telerik.Windows.Controls.TimeBar;

    /// <summary>
    /// Represents a container for a collection of <see cref="TimelineGroupPeriodControl"/> for <see cref="RadTimeline"/>.
    /// </summary>
    public class TimelineGroupPeriodContainer : TimeIntervalContainerBase
    {
        internal override void SaveMeasuredResults(System.Collections.Generic.IEnumerable<ILabelMeasurement> labelMeasurements, double[] results)
        {
            // Null results leave every measurement untouched.
            if (results == null)
            {
                return;
            }

            // Results pair with measurements by position, so results must hold at least one entry
            // per measurement. Here they are stored as group sizes, not item sizes.
            int counter = 0;
            foreach (ILabelMeasurement labelMeasurement in labelMeasurements)
            {
                labelMeasurement.GroupSize = results[counter];
                counter++;
            }
        }

        /// <summary>
        /// Creates or identifies the element that is used to display the provided item.
        /// </summary>
        /// <returns>
        /// A <see cref="DependencyObject"/> that is the container that displays the specified <paramref name="item"/>.
        /// </returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each group period is shown in a TimelineGroupPeriodControl.
            return new TimelineGroupPeriodControl();
        }

        /// <summary>
        /// When implemented in a derived class, returns <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> implementations for the Silverlight automation infrastructure.
        /// </summary>
        /// <returns>
        /// The class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to return.
        /// </returns>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new TimelineGroupPeriodContainerAutomationPeer(this);
        }
    }
}
