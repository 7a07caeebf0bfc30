/*
 * Exposes the undo service that an object owns or uses.
 */
namespace Telerik.BlackDragon.Client
{
    public interface IUndoServiceProvider
    {
        IUndoService UndoService
        {
            get;
        }
    }
}
