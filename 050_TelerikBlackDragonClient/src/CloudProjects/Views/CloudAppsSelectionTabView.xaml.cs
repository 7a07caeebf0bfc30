using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Tabs;

namespace Telerik.BlackDragon.Client.CloudProjects.Views
{
    public partial class CloudAppsSelectionTabView : ICloudAppsTabView
    {
        /// <summary>
        /// Identifier and Text are the keys and caption for this tab.
        /// </summary>
        public const string Identifier = "CloudAppsSelectionTab";
        public const string Text = "Select Existing Cloud App";

        public CloudAppsSelectionTabView() 
        {
            this.InitializeComponent();
        }
    }
}
