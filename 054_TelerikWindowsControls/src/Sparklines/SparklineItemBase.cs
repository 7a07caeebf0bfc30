/*
 * Base control for a sparkline's visual items. It exposes a Fill brush and picks an automation
 * peer from the role assigned to its bound data point.
 */
namespace Telerik.Windows.Controls.Sparklines
{
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Telerik.Windows.Automation.Peers;

    /// <summary>
    /// Represents a base class for items representing a sparkline.
    /// </summary>
    public abstract class SparklineItemBase : Control
    {
        /// <summary>
        /// Identifies the <see cref="Fill"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty 
            = DependencyProperty.Register("Fill", typeof(Brush), typeof(SparklineItemBase), new PropertyMetadata());

        /// <summary>
        /// Gets or sets the Fill
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the Fill")]
        public Brush Fill
        {
            get
            {
                return (Brush)this.GetValue(FillProperty);
            }

            set
            {
                this.SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// The peer is chosen from the Type of the VisualDataPoint in DataContext, which the linear
        /// sparkline's indicator population sets to First, Last, High, Low, Negative or Marker. A
        /// Marker or any other type gets the generic point peer, as does an item whose DataContext
        /// is not a VisualDataPoint, such as one with no bound point. Each indicator role therefore
        /// gets its own peer class.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            VisualDataPoint point = this.DataContext as VisualDataPoint;

            if (point == null)
            {
                return new SparklinePointAutomationPeer(this);
            }

            switch (point.Type)
            {
                case SparklineItemType.First:
                    return new SparklineFirstPointAutomationPeer(this);
                case SparklineItemType.Last:
                    return new SparklineLastPointAutomationPeer(this);
                case SparklineItemType.High:
                    return new SparklineHighPointAutomationPeer(this);
                case SparklineItemType.Low:
                    return new SparklineLowPointAutomationPeer(this);
                case SparklineItemType.Negative:
                    return new SparklineNegativePointAutomationPeer(this);
                default:
                    return new SparklinePointAutomationPeer(this);
            }
        }
    }
}
