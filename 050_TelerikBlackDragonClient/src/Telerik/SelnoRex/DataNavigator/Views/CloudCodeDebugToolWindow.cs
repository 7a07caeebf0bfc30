using System;
using System.Runtime.InteropServices;
using Telerik.BlackDragon.Client.DevTools;

namespace Telerik.SelnoRex.DataNavigator.Views
{
    /// <summary>
    /// A developer-tools window with a fixed GUID, which passes its caption "Cloud Code Debug" to
    /// the base constructor.
    /// </summary>
    [Guid("7B09ED2B-E227-4325-B1F0-977565EBBAE2")]
    public class CloudCodeDebugToolWindow : DevToolsWindowBase
    {
        public CloudCodeDebugToolWindow()
          : base("Cloud Code Debug")
        {
        }
    }
}
