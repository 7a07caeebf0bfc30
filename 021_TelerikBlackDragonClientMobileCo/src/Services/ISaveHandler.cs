/*
 * Interface for saving project properties, with a call that begins batched saving.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.Services
{
    public interface ISaveHandler
    {
        void BeginBatchSaveOperation();

        Task SaveAsync();
    }
}
