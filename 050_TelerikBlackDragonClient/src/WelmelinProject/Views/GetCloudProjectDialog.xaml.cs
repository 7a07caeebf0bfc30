/*
 * A WPF dialog whose data context is the GetCloudProjectViewModel that MEF imports. The ViewModel
 * property reads and writes DataContext directly, so importing the view model is what binds the
 * XAML to it.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject.Views
{
    using System.ComponentModel.Composition;
    using System.ComponentModel.DataAnnotations;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using Telerik.BlackDragon.Client.WelmelinProject.ViewModels;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI;
    using Telerik.BlackDragon.Client.UI.ViewModels;

    /// <summary>
    /// Interaction logic for GetCloudProjectDialog.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GetCloudProjectDialog : Dialog
    {
        public GetCloudProjectDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reading returns null until a DataContext has been set.
        /// </summary>
        [Import]
        public GetCloudProjectViewModel ViewModel
        {
            get { return (GetCloudProjectViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
