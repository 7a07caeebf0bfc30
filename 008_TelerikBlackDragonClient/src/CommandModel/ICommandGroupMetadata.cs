/*
 * Metadata for a command group: an interaction item plus its default behavior.
 */
namespace Telerik.BlackDragon.Client.CommandModel
{
    public interface ICommandGroupMetadata : IInteractionItem
    {
        DefaultCommandBehavior DefaultBehavior { get; }
    }
}
