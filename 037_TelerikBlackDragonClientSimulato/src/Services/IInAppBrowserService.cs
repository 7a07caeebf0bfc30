/*
 * Opens a URL in an in-app browser with a callback invocator, and closes it.
 */
using Telerik.BlackDragon.Client.Simulator.Sensors;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    public interface IInAppBrowserService
    {
        void Open(string url, CallbackInvocator invocator);

        void Close();
    }
}
