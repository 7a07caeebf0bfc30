using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    /// <summary>
    /// Shows a finished cloud build on the build and publish wizards' pages: its error, or the
    /// commands that save the package.
    /// </summary>
    public partial class DownloadView : UserControl
    {
        public DownloadView()
        {
            this.InitializeComponent();
        }
    }
}
