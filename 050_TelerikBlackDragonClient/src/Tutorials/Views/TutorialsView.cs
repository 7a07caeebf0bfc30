using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.BlackDragon.Client.Tutorials.ViewModels;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Tutorials.Views
{
    /// <summary>
    /// Interaction logic for TutorialsView.xaml
    /// </summary>
    public partial class TutorialsView : UserControl
    {
        /// <summary>
        /// Layout and bindings come from the XAML loaded by InitializeComponent.
        /// </summary>
        public TutorialsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Set when the tool window satisfies the imports of its content.
        /// </summary>
        [Import]
        public TutorialsViewModel ViewModel
        {
            get { return this.DataContext as TutorialsViewModel; }
            set { this.DataContext = value; }
        }
    }
}
