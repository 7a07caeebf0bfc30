using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.DataNavigator.Views;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ViewModels;

namespace Telerik.SelnoRex.DataNavigator.Views
{
    /// <summary>
    /// Interaction logic for DataNavigatorView.xaml
    /// </summary>
    public partial class DataNavigatorView : UserControl
    {

        public DataNavigatorView()
        {
            // Named parts must exist before the visual state is set.
            this.InitializeComponent();
            this.InitializeVisualState();
        }

        /// <summary>
        /// The navigator the tree shows; set when the tool window satisfies its content's imports. The
        /// properties pane opens and closes with its PropertiesVisible.
        /// </summary>
        [Import]
        public DataNavigatorViewModel ViewModel
        {
            get { return this.DataContext as DataNavigatorViewModel; }
            set
            {
                this.DataContext = value;
                value.PropertyChanged += this.OnViewModelPropertyChanged;
            }
        }

        private void InitializeVisualState()
        {
            // The property pane starts closed, with no transition animation.
            VisualStateManager.GoToState(this, "CloseProperties", false);
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            if (eventArgs.PropertyName == "PropertiesVisible")
            {
                VisualStateManager.GoToState(this, this.ViewModel.PropertiesVisible ? "OpenProperties" : "CloseProperties", true);
            }
        }

    }
}
