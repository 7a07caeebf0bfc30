/*
 * Package tab view model that filters its items by text and asynchronously selects one by
 * identifier.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IPackagesTabViewModel
    {
        void ApplyItemsFilter(string filter);

        void ClearItemsFilter();

        Task SelectItemAsync(string identifier);
    }
}
