using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Project
{
    /// <summary>
    /// Anything that holds solution items: the solution itself, or an item with children.
    /// </summary>
    public interface ISolutionItemContainer
    {
        IEnumerable<ISolutionItem> Items { get; }
    }
}
