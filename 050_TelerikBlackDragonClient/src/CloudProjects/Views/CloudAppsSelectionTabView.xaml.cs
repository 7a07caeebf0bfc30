/*
 * Tab view registered as an ICloudAppsTabView under the identifier and caption constants below,
 * with a new instance per import. The imported CloudAppsSelectionViewModel becomes its
 * DataContext, and reading ViewModel casts DataContext back, which throws if another type was set.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Tabs;
using Telerik.BlackDragon.Client.CloudProjects.ViewModels;

namespace Telerik.BlackDragon.Client.CloudProjects.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [TabExport(typeof(ICloudAppsTabView), Identifier, Text = Text)]
    public partial class CloudAppsSelectionTabView : ICloudAppsTabView
    {
        public const string Identifier = "CloudAppsSelectionTab";
        public const string Text = "Select Existing Cloud App";

        public CloudAppsSelectionTabView() 
        {
            this.InitializeComponent();
        }

        [Import]
        public CloudAppsSelectionViewModel ViewModel
        {
            get { return (CloudAppsSelectionViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
