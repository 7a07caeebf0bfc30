namespace Telerik.Windows.Controls.Barcode
{
    /// <summary>
    /// A barcode that prints text before its bars.
    /// </summary>
    public interface ISupportLeadingText
    {
        string LeadingText { get; set; }
    }

    /// <summary>
    /// A barcode that prints text after its bars.
    /// </summary>
    public interface ISupportTrailingText
    {
        string TrailingText { get; set; }
    }
}
