/*
 * Adds a second step to item creation: completing an item's conversion from its origin data.
 */
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Project
{
    public interface ITwoStepSolutionItemConverter : ISolutionItemType
    {
        void CompleteItemConversion(ISolutionItem item, IWorkspaceItemData origin);
    }
}
