/*
 * Exports the IPathHelper contract for MEF and passes each path to the static Common.IO helper of
 * the same name.
 */
using Telerik.BlackDragon.Client.Simulator;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Simulator
{
    [Export(typeof(IPathHelper))]
    public class WindowsPathHelper : IPathHelper
    {
        public string GetPhysicalPath(string path)
        {
            return Telerik.BlackDragon.Common.IO.WindowsPathHelper.GetPhysicalPath(path);
        }
    }
}
