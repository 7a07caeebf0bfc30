using System.Windows.Controls;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.VersionControl.Views
{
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
    }
}
