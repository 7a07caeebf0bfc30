/*
 * Disposable holder of a settable context, with callbacks to run when a context is registered.
 */
using System;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IContextProvider<T> : IDisposable
    {
        T Context { get; set; }

        void SubscribeForContextRegistered(Action<T> action);
    }
}
