using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using Telerik.BlackDragon.Client.Simulator.Sensors;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    /// <summary>
    /// The in-app browser of the simulated application: a window over the simulator with a browser of its own. The
    /// application hears of its pages loading and of its closing, as the plugin's loadstart, loadstop and exit events.
    /// </summary>
    [Export(typeof(IInAppBrowserService))]
    public class InAppBrowserService : IInAppBrowserService
    {
        private Window window;

        [Import]
        public IWebBrowserFactory WebBrowserFactory { get; set; }

        public void Open(string url, CallbackInvocator invocator)
        {
            this.Close();

            // A file of the project is opened by its file URL.
            var address = Path.IsPathRooted(url) ? new Uri(url).AbsoluteUri : url;
            var browser = this.WebBrowserFactory.Create(address);
            browser.LoadStarted += (sender, e) => Report(invocator, "loadstart", e);
            browser.LoadCompleted += (sender, e) => Report(invocator, "loadstop", e);

            var browserWindow = new Window { Title = address, Content = browser.Element, Width = 400, Height = 600, Owner = Application.Current.MainWindow };
            browserWindow.Closed += (sender, e) =>
            {
                browser.Dispose();
                if (this.window == browserWindow)
                {
                    this.window = null;
                }

                invocator.Success(new { type = "exit" }, false);
            };

            this.window = browserWindow;
            browserWindow.Show();
        }

        private static void Report(CallbackInvocator invocator, string type, LoadEventArgs e)
        {
            if (e.IsMainFrame)
            {
                invocator.Success(new { type, url = e.Url }, true);
            }
        }

        public void Close()
        {
            if (this.window != null)
            {
                this.window.Close();
            }
        }
    }
}
