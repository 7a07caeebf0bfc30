/*
 * A disposable, identifiable application with an identifier, a display name and an observable
 * collection of its debuggable views.
 */
using System;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Common.Collections;

namespace Telerik.BlackDragon.Client.Mobile.WebInspector
{
    public interface IInspectableApplication : IDisposable, IIdentifiable
    {
        string ApplicationIdentifier { get; }

        string DisplayName { get; }

        IObservableEnumerable<IRemoteDebuggable> Views { get; }
    }
}
