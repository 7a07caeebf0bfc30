/*
 * Dialog whose data context is the imported CloudAppCloneLocalViewModel. The ViewModel property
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
    public partial class CloudAppCloneLocalDialog : Dialog
    {
        [Import]
        public CloudAppCloneLocalViewModel ViewModel
        {
            get { return (CloudAppCloneLocalViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        public CloudAppCloneLocalDialog()
        {
            this.InitializeComponent();
        }
    }
}
