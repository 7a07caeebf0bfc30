namespace Telerik.BlackDragon.Common.Collections
{
    using System;

    /// <summary>
    /// An observable sequence that also tells when a property of one of its items changes.
    /// </summary>
    public interface IObservableItemEnumerable<T> : IObservableEnumerable<T>
    {
        event EventHandler<ItemPropertyChangedEventArgs<T>> ItemPropertyChanged;
    }
}
