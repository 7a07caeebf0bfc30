/*
 * Lets an object report a change to one of its items through the ItemChanged event.
 */
using System;

namespace Telerik.BlackDragon.Client.Collections
{
    public interface INotifyItemChanged
    {
        event EventHandler<ItemChangedEventArgs> ItemChanged;
    }
}
