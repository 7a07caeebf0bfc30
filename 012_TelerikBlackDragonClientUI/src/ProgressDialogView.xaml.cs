/*
 * A XAML-backed dialog exported through MEF as IProgressDialog, keeping its TaskProgressViewModel
 * in DataContext.
 */
namespace Telerik.BlackDragon.Client.UI
{
    using System.ComponentModel.Composition;
    
    /// <summary>
    /// Interaction logic for ProgressDialogView.xaml
    /// </summary>
    [Export(typeof(IProgressDialog))]
    public partial class ProgressDialogView : Dialog, IProgressDialog
    {
        public TaskProgressViewModel ViewModel
        {
            // The as cast yields null when DataContext is unset or holds another type.
            get { return this.DataContext as TaskProgressViewModel; }
            set { this.DataContext = value; }
        }

        public ProgressDialogView()
        {
            this.InitializeComponent();
        }
    }
}
