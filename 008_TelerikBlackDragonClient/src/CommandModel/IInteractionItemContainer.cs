/*
 * Exposes the single interaction item that an object holds.
 */
namespace Telerik.BlackDragon.Client.CommandModel
{
    public interface IInteractionItemContainer
    {
        IInteractionItem Item
        {
            get;
        }
    }
}
