using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CloudProjects.ViewModels;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.CloudProjects.Views
{
    /// <summary>
    /// Links the selected project to a cloud app: one tab creates a new app, the other picks an existing one.
    /// </summary>
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class LinkExistingProjectToCloudDialog : Dialog
    {
        public LinkExistingProjectToCloudDialog()
        {
            this.InitializeComponent();
        }

        [Import]
        public LinkProjectToCloudAppViewModel ViewModel
        {
            get { return (LinkProjectToCloudAppViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
