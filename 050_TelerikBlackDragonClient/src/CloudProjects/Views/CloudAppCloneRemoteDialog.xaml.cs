/*
 * Dialog whose data context is the imported CloudAppCloneRemoteViewModel. The ViewModel property
 * reads and writes DataContext directly, so reading it throws InvalidCastException if DataContext
 * was set to another type.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CloudProjects.ViewModels;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.CloudProjects.Views
{
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class CloudAppCloneRemoteDialog : Dialog
    {
        [Import]
        public CloudAppCloneRemoteViewModel ViewModel
        {
            get { return (CloudAppCloneRemoteViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        public CloudAppCloneRemoteDialog()
        {
            this.InitializeComponent();
        }
    }
}
