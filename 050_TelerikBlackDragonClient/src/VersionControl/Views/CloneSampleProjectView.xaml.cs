using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.VersionControl.ViewModels;

namespace Telerik.BlackDragon.Client.VersionControl.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CloneSampleProjectView : Dialog
    {
        /// <summary>
        /// InitializeComponent loads the XAML and creates the named elements, so without it
        /// RepositoriesTreeView stays null.
        /// </summary>
        public CloneSampleProjectView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The sample lists and the project to create; a new one for every dialog.
        /// </summary>
        [Import]
        public CloneSampleProjectViewModel ViewModel
        {
            get { return (CloneSampleProjectViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
