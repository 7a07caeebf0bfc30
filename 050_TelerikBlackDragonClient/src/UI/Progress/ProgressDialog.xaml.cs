/*
 * Exported progress dialog whose ViewModel is just its DataContext typed as TaskProgressViewModel;
 * any other context reads back as null.
 */
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.UI.Progress
{
  [Export(typeof(IProgressDialog))]
  public partial class ProgressDialog: IProgressDialog
  {
    public TaskProgressViewModel ViewModel
    {
      get { return DataContext as TaskProgressViewModel; }
      set { DataContext = value; }
    }

    public ProgressDialog()
    {
      this.InitializeComponent();
    }
  }
}
