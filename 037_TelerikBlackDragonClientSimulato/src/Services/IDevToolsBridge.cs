/*
 * A single-method contract for bringing the developer tools to the front.
 */
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    public interface IDevToolsBridge
    {
        void BringToFront();
    }
}
