namespace Telerik.Windows.Controls.BulletGraph
{
    /// <summary>
    /// An item placed by its measure value.
    /// </summary>
    public interface IProvideMeasureValue
    {
        double Value { get; }
    }

    /// <summary>
    /// An item that is given the range of its bullet graph.
    /// </summary>
    public interface IRequireRange
    {
        AutoRange Range { get; set; }
    }

    /// <summary>
    /// A bar placed by its offset and length on the scale.
    /// </summary>
    public interface ISupportsBarArrange
    {
        double Length { get; }

        double Offset { get; }
    }
}
