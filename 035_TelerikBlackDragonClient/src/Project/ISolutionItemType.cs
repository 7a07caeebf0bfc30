/*
 * Declares a factory that checks workspace item data and asynchronously creates a solution item in
 * a target container.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Project
{
    public interface ISolutionItemType
    {
        bool CanCreate(IWorkspaceItemData data);

        Task<ISolutionItem> Create(IWorkspaceItemData data, ISolutionItemContainer targetContainer);
    }
}
