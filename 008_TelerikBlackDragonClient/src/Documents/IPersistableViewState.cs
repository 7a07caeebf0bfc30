/*
 * Something that writes its state into an IViewState and restores it from one.
 */
namespace Telerik.BlackDragon.Client.Documents
{
    public interface IPersistableViewState
    {
        void Persist(IViewState viewState);
        void Restore(IViewState viewState);
    }
}
