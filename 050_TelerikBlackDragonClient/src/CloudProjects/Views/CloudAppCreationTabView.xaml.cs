/*
 * Tab view registered as an ICloudAppsTabView under the identifier and caption constants below,
 * with a new instance per import. The imported CloudAppCreationViewModel becomes its DataContext,
 * and reading ViewModel casts DataContext back, which throws if another type was set.
 */
using Telerik.BlackDragon.Client.UI.Tabs;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CloudProjects.ViewModels;

namespace Telerik.BlackDragon.Client.CloudProjects.Views 
{
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    [TabExport(typeof(ICloudAppsTabView), Identifier, Text=Text)]
    public partial class CloudAppCreationTabView : ICloudAppsTabView
    {
        public const string Identifier = "CloudAppCreationTab";
        public const string Text = "Create Cloud App";

        public CloudAppCreationTabView() 
        {
            this.InitializeComponent();
        }

        [Import]
        public CloudAppCreationViewModel ViewModel
        {
            get { return (CloudAppCreationViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
