using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    /// <summary>
    /// Shows the outcome of a cloud build on the build wizard's platform pages.
    /// </summary>
    public partial class BuildResultView : UserControl
    {
        public BuildResultView()
        {
            this.InitializeComponent();
        }
    }
}
