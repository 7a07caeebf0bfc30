/*
 * Shows a message from MessageBoxData and returns its MessageBoxResult.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IMessageDisplayService
    {
        Task<MessageBoxResult> ShowMessage(MessageBoxData messageBoxData);
    }
}
