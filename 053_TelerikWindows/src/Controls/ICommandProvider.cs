/*
 * Contract for types that register their command bindings when asked.
 */
namespace Telerik.Windows.Controls
{
    public interface ICommandProvider
    {
        void RegisterCommandBindings();
    }
}
