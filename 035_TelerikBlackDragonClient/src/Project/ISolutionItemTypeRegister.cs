/*
 * Declares a registry that lists solution item types and picks the type for given workspace item
 * data.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Project
{
    public interface ISolutionItemTypeRegister
    {
        IEnumerable<ISolutionItemType> SolutionItemTypes { get; }

        ISolutionItemType GetSolutionItemType(IWorkspaceItemData itemData);
    }
}
