/*
 * An orderable element that also carries display text, a tooltip and an image URI.
 */
namespace Telerik.BlackDragon.Client.ComponentModel
{
    public interface IInteractable : IOrderable
    {
        string Text { get; }
        string ToolTip { get; }
        string ImageUri { get; }
    }
}
