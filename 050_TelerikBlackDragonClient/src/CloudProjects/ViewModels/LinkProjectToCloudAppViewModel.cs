/*
 * Tab host view model exported as a new instance per import; it adds nothing to TabViewModelBase
 * over the ICloudAppsTabView tabs.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CloudProjects.Views;
using Telerik.BlackDragon.Client.CloudProjects.ViewModels;
using Telerik.BlackDragon.Client.UI.Tabs;

namespace Telerik.BlackDragon.Client.CloudProjects.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class LinkProjectToCloudAppViewModel : TabViewModelBase<ICloudAppsTabView>
    {
    }
}
