using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.StartPage.ViewModels;

namespace Telerik.BlackDragon.Client.StartPage.Views
{
    /// <summary>
    /// Interaction logic for StartPageView.xaml
    /// </summary>
    public partial class StartPageView : UserControl
    {
        /// <summary>
        /// Created by StartPageToolWindow; the sidebar shares this view's view model, the center
        /// and status parts import their own.
        /// </summary>
        public StartPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set when the tool window satisfies the imports of its content.
        /// </summary>
        [Import]
        public StartPageViewModel ViewModel
        {
            get { return this.DataContext as StartPageViewModel; }
            set { this.DataContext = value; }
        }
    }
}
