/*
 * Opens a URL passed in by the tutorials page with the shell's associated handler.
 */
namespace Telerik.BlackDragon.Client.Tutorials.NativeJsBridges
{
    using System.ComponentModel.Composition;
    using System.Diagnostics;

    [Export]
    public class BrowserBridge
    {
        public void OpenUrl(string url)
        {
            Process.Start(url);
        }
    }
}
