namespace Telerik.BlackDragon.Client.ComponentModel
{
    /// <summary>
    /// The predicate that combines every imported predicate: an item is supported only when all of
    /// them support its metadata.
    /// </summary>
    public interface IInteractionContext : IInteractionPredicate
    {
    }
}
