/*
 * A tab that combines the interactable, orderable and identifiable contracts and adds a content
 * object.
 */
namespace Telerik.BlackDragon.Client.UI.Tabs
{
    using Telerik.BlackDragon.Client.ComponentModel;

    public interface ITab : IInteractable, IOrderable, IIdentifiable
    {
        object Content { get; }
    }
}
