/*
 * Exposes a settable string value path for tree map types.
 */
namespace Telerik.Windows.Controls.TreeMap
{
    internal interface ISupportValuePath
    {
        string ValuePath { get; set; }
    }
}
