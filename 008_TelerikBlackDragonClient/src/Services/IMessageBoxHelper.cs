/*
 * Shows a message box described by MessageBoxData and returns the result asynchronously; the two
 * enums list button sets and results.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IMessageBoxHelper
    {
        Task<MessageBoxResult> Show(MessageBoxData messageBoxData);
    }

    public enum MessageBoxButton
    {
        OK,
        OKCancel,
        YesNoCancel, 
        YesNo
    }

    public enum MessageBoxResult
    {
        None,
        OK,
        Cancel,
        No,
        Yes
    }
}
