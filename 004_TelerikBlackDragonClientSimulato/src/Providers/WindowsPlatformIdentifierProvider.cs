/*
 * Exports the platform identifier the simulator reports, which is always the fixed string
 * "Windows".
 */
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Simulator.Providers
{
    [Export(typeof(IPlatformIdentifierProvider))]
    class WindowsPlatformIdentifierProvider : IPlatformIdentifierProvider
    {
        public string PlatformIdentifier
        {
            get
            {
                return "Windows";
            }
        }
    }
}
