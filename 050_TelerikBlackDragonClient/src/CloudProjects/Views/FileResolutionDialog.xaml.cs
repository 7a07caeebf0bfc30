using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CloudProjects.ViewModels;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.CloudProjects.Views
{
    /// <summary>
    /// Lists the files that differ between the project and its cloud app and lets the user keep
    /// the local or the cloud version of each.
    /// </summary>
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class FileResolutionDialog : Dialog
    {
        public FileResolutionDialog()
        {
            this.InitializeComponent();
        }

        [Import]
        public FileResolutionViewModel ViewModel
        {
            get { return (FileResolutionViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        public override void OnClosed(EventArgs<bool?> args)
        {
            base.OnClosed(args);
            this.ViewModel.OnClosed();
        }
    }
}
