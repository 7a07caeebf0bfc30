/*
 * Tests whether a flags combination of edit triggers covers a given trigger. The test also
 * succeeds when either side is a subset of the other.
 */
namespace Telerik.Windows.Controls.GridView
{
    internal static class GridViewEditTriggerExtensions
    {
        internal static bool IsGridViewEditTriggerSet(this GridViewEditTriggers setEditTriggers, GridViewEditTriggers editTrigger)
        {
            // Example: with set A|B and trigger A, the AND gives A, which equals the trigger, so
            // the result is true. With set A and trigger A|B, the AND also gives A, which equals
            // the set, so the result is also true. A zero set returns true for any trigger.
            GridViewEditTriggers filteredTrigger = setEditTriggers & editTrigger;

            return filteredTrigger == editTrigger || filteredTrigger == setEditTriggers;
        }
    }
}
