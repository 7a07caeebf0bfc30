using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Simulator.ViewModels;

namespace Telerik.BlackDragon.Client.Simulator.Views
{
    [Export]
    public partial class FileStorageView : UserControl
    {
        public FileStorageView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The view model MEF supplies is the view's binding source.
        /// </summary>
        [Import]
        internal FileStorageViewModel ViewModel
        {
            set { this.DataContext = value; }
        }
    }
}
