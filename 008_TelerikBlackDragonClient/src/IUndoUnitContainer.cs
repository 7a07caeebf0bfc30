/*
 * An undo unit made of other units; units can be added, and IsEmpty tells whether it holds any.
 */
namespace Telerik.BlackDragon.Client
{
    public interface IUndoUnitContainer : IUndoUnit
    {
        void Add(IUndoUnit unit);

        bool IsEmpty { get; }
    }
}
