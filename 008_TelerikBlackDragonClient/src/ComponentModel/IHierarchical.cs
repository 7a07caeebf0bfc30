/*
 * An interactable element that names its parent through ParentIdentifier.
 */
namespace Telerik.BlackDragon.Client.ComponentModel
{
    public interface IHierarchical : IInteractable
    {
        string ParentIdentifier { get; }
    }
}
