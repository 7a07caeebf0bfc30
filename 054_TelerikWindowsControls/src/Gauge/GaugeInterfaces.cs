using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// A collection of scale items that are created from a template.
    /// </summary>
    public interface ITemplatedCollection
    {
        DataTemplate ItemTemplate { get; set; }

        DataTemplateSelector ItemTemplateSelector { get; set; }
    }

    /// <summary>
    /// A scale object whose tooltip shows its data.
    /// </summary>
    public interface IScaleObjectWithTooltip
    {
        DependencyObject Data { get; }

        void RaiseDataPropertyChanged();
    }

    /// <summary>
    /// Converts scale values to relative positions and back.
    /// </summary>
    public interface IValueDistribution
    {
        void CalculateScaleMetrics(GraphicScale scale);

        double GetAbsoluteValue(double min, double max, double relativeValue);

        double GetRelativeValue(double min, double max, double absoluteValue);

        double GetValueAtTick(GraphicScale scale, int majorTickIndex, int middleTickIndex, int minorTickIndex);
    }
}
