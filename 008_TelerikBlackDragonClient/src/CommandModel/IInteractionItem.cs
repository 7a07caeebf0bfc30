/*
 * Extends IInteractable with the groups an item belongs to, its visibility behavior, and whether
 * its usage is tracked and under which category.
 */
using System.Collections.Generic;

using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.CommandModel
{
    public interface IInteractionItem : IInteractable
    {
        IEnumerable<string> ParentGroups { get; }
        InteractionItemVisibilityBehavior VisibilityBehavior { get; }
        bool TrackUsage { get; }
        string TrackCategory { get; }
    }
}
