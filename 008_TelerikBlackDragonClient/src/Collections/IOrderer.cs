/*
 * A strategy that takes a sequence of items and returns them in some order.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Collections
{
    public interface IOrderer<T>
    {
        IEnumerable<T> Order(IEnumerable<T> items);
    }
}
