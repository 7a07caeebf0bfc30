/*
 * A weak event listener that can be detached from its source.
 */
namespace Telerik.BlackDragon.Client.UI.WeakEvents
{
    public interface IDetachableWeakEventListener
    {
        void Detach();
    }
}
