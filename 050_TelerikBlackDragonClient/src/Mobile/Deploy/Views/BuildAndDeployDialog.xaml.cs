/*
 * Code-behind for a dialog whose DataContext is its imported BuildAndDeployViewModel. Both are
 * NonShared parts, so each dialog that is composed gets its own view model.
 */
namespace Telerik.BlackDragon.Client.Mobile.Deploy.Views
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Telerik.BlackDragon.Common.Helpers;
    using Telerik.BlackDragon.Client.UI;
    using Telerik.BlackDragon.Client.Mobile.Deploy.ViewModels;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BuildAndDeployDialog : Dialog
    {
        public BuildAndDeployDialog()
        {
            this.InitializeComponent();
        }

        [Import]
        public BuildAndDeployViewModel ViewModel
        {
            // The getter casts DataContext, so reads throw if DataContext is replaced by another
            // type.
            get { return (BuildAndDeployViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
