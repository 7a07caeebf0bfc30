/*
 * Dialog contract that also exposes a settable task progress view model.
 */
namespace Telerik.BlackDragon.Client.UI
{
    public interface IProgressDialog : IDialog
    {
        TaskProgressViewModel ViewModel { get; set; }
    }
}
