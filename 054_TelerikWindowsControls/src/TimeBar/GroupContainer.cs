using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Contains a group of <see cref="ITimeBarIntervalControl"/>.
    /// </summary>
    public class GroupContainer : TimeBarIntervalContainerBase
    {
        #region Construction

        static GroupContainer()
        {
            // Override the metadata for the DefaultStyleKey property.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupContainer), new FrameworkPropertyMetadata(typeof(GroupContainer)));
        }

        #endregion

        /// <summary>
        /// Results are matched to measurements by position, so results must hold at least as many
        /// entries as there are measurements.
        /// </summary>
        internal override void SaveMeasuredResults(IEnumerable<ILabelMeasurement> labelMeasurements, double[] results)
        {
            // Null results leave every GroupSize unchanged.
            if (results == null)
            {
                return;
            }

            int counter = 0;
            foreach (var measurement in labelMeasurements)
            {
                measurement.GroupSize = results[counter];
                counter++;
            }
        }

        /// <summary>
        /// When implemented in a derived class, creates or identifies the element that is used to display the given item.
        /// </summary>
        /// <returns>
        /// The element that is used to display the given item.
        /// </returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GroupControl();
        }

        protected override IEnumerable<TimeBarIntervalControlBase> GetHoveredChildren(Point dragStartPoint, Point dragEndPoint, UIElement subtree)
        {
            // The drag rectangle is built from the two corner points, so dragging in any direction
            // gives the same hit area.
            return subtree.GetElementsInHostCoordinates<GroupControl>(new Rect(dragStartPoint, dragEndPoint)).Cast<TimeBarIntervalControlBase>();
        }

        protected override IEnumerable<TimeBarIntervalControlBase> GetHoveredChildren(Point point, UIElement subtree)
        {
            return subtree.GetElementsInHostCoordinates<GroupControl>(point).Cast<TimeBarIntervalControlBase>();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The Telerik theming default style key is set after base initialization so that
            // StyleManager picks up this type's theme style.
            StyleManager.SetDefaultStyleKey(this, typeof(GroupContainer));
        }

        /// <summary>
        /// When overridden in a derived class, returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> implementations for the automation infrastructure.
        /// </summary>
        /// <returns>
        /// The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> that is used for the automation infrastructure.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GroupContainerAutomationPeer(this);
        }
    }
}
