namespace Telerik.BlackDragon.Client.Mobile.Core.UI.Views
{
    /// <summary>
    /// The dialog that edits the application display name of the project; its data context is the application view model.
    /// </summary>
    public interface IDisplayNameDialog : IDialog
    {
    }
}
