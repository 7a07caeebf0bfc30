/*
 * Exported factory whose view-creation hook returns the cloud code debug tool window found through
 * the tool window service, instead of building a new view object.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.DataNavigator;
using Telerik.SelnoRex.DataNavigator.Views;

namespace Telerik.BlackDragon.Client.DataNavigator
{
    using Modules.DataNavigator;
    using Services;
    using UI.DevTools;

    [Export(typeof(ICloudCodeDebugViewFactory))]
    public class CloudCodeDebugViewFactory : CloudCodeDebugViewFactoryBase
    {
        [Import]
        public IToolWindowService ToolWindowService { get; set; }

        protected override IDevToolsView CreateView()
        {
            return ToolWindowService.FindToolWindow<CloudCodeDebugToolWindow>();
        }
    }
}
