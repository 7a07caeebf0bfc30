/*
 * An identifiable element carrying ItemsAfter and ItemsBefore identifier lists that position it
 * among its peers.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.ComponentModel
{
    public interface IOrderable : IIdentifiable
    {
        IEnumerable<string> ItemsAfter { get; }
        IEnumerable<string> ItemsBefore { get; }
    }
}
