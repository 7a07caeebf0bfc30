/*
 * Two logical operators; And is zero and the default, the other is Or.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum LogicalOperator
    {
        And,
        Or
    }
}
