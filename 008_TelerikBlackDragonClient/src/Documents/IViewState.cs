/*
 * A bag of values that are added as objects and read back by type.
 */
namespace Telerik.BlackDragon.Client.Documents
{
    public interface IViewState
    {
        void Add(object value);
        TValue Get<TValue>();
    }
}
