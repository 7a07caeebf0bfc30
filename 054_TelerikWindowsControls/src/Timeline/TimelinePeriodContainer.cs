namespace Telerik.Windows.Controls.Timeline
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Telerik.Windows.Controls.TimeBar;
    using Telerik.Windows.Automation.Peers;

    /// <summary>
    /// Interaction logic for TimelinePeriodContainer.cs  
    /// </summary>
    public class TimelinePeriodContainer : TimeIntervalContainerBase
    {
        /// <summary>
        /// Initializes static members of the <see cref="TimelinePeriodContainer"/> class.
        /// </summary>
        static TimelinePeriodContainer()
        {
            // Makes the type its own default style key, so the theme style for this container
            // applies rather than the base class style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelinePeriodContainer), new FrameworkPropertyMetadata(typeof(TimelinePeriodContainer)));
        }

        /// <summary>
        /// Saves the measured results.
        /// </summary>
        /// <param name="labelMeasurements">The label measurements.</param>
        /// <param name="results">The results.</param>
        internal override void SaveMeasuredResults(IEnumerable<ILabelMeasurement> labelMeasurements, double[] results)
        {
            // Null results leave every measurement untouched.
            if (results == null)
            {
                return;
            }

            int counter = 0;
            foreach (ILabelMeasurement labelMeasurement in labelMeasurements)
            {
                // Results pair with measurements by position and need at least one entry per
                // measurement. Values go to ItemSize.
                labelMeasurement.ItemSize = results[counter];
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
            return new TimelinePeriodControl();
        }

        /// <summary>
        /// Prepares the specified container to display the specified item.
        /// </summary>
        /// <param name="element">Container element used to display the specified item.</param>
        /// <param name="item">The item to display.</param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            // Bands alternate by position. Index 0, 2, 4 take NormalStyle and 1, 3, 5 take
            // AlternateStyle. A lone item always gets NormalStyle.
            bool isOdd = true;
            if (this.Items.Count > 1)
            {
                // IndexOf finds the first occurrence, so a repeated item gets the style of its
                // first position.
                isOdd = this.Items.IndexOf(item) % 2 == 0;
            }

            TimelinePeriodControl periodControl = element as TimelinePeriodControl;

            if (isOdd && periodControl != null) 
            {
                periodControl.ElementStyle = periodControl.NormalStyle;
            }
            else
            {
                periodControl.ElementStyle = periodControl.AlternateStyle;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The same key is also set through StyleManager after base initialization.
            StyleManager.SetDefaultStyleKey(this, typeof(TimelinePeriodContainer));
        }

        /// <summary>
        /// When implemented in a derived class, returns <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> implementations for the Silverlight automation infrastructure.
        /// </summary>
        /// <returns>
        /// The class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to return.
        /// </returns>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new TimelinePeriodContainerAutomationPeer(this);
        }
    }
}
