namespace Telerik.Windows.Controls.DataBars
{
    /// <summary>
    /// A label or tick of a data axis, placed at its relative offset.
    /// </summary>
    internal interface IDataAxisItem
    {
        double Offset { get; set; }
    }
}
