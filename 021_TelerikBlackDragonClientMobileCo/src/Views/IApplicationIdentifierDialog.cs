namespace Telerik.BlackDragon.Client.Mobile.Core.UI.Views
{
    /// <summary>
    /// The dialog that edits the application identifier of the project; its data context is the application view model.
    /// </summary>
    public interface IApplicationIdentifierDialog : IDialog
    {
    }
}
