/*
 * Tutorials view model for the tool window: it takes its web view from ITutorialsService and
 * exposes four more imported bridge objects to the page, on top of the three the base class
 * registers.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Tutorials.NativeJsBridges;
using Telerik.BlackDragon.Client.Tutorials.Services;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Tutorials.ViewModels
{
    [Export]
    public class TutorialsViewModel : TutorialsViewModelBase
    {
        [Import]
        public ITutorialsService TutorialsService { get; set; }

        [Import]
        public ProgressDataBridge ProgressDataBridge { get; set; }

        [Import]
        public ProjectHelperBridge ProjectHelperBridge { get; set; }

        [Import]
        public BrowserBridge BrowserBridge { get; set; }

        [Import]
        public MessageBoxBridge MessageBoxBridge { get; set; }

        protected override Task<IWebBrowser> GetWebViewAsync()
        {
            return this.TutorialsService.GetWebViewAsync();
        }

        /// <summary>
        /// The base call registers the lifecycle, analytics and overlays bridges first; each object
        /// is then reachable from page script under its ICE_ name.
        /// </summary>
        protected override void RegisterNativeJsBridges()
        {
            base.RegisterNativeJsBridges();

            this.RegisterNativeJsBridge("ICE_ProgressDataBridge", this.ProgressDataBridge);
            this.RegisterNativeJsBridge("ICE_ProjectHelperBridge", this.ProjectHelperBridge);
            this.RegisterNativeJsBridge("ICE_BrowserBridge", this.BrowserBridge);
            this.RegisterNativeJsBridge("ICE_MessageBoxBridge", this.MessageBoxBridge);
        }
    }
}
