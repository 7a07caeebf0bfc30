/*
 * A disposable inspector exposing an observable collection of connected inspectable applications.
 */
using System;
using Telerik.BlackDragon.Common.Collections;

namespace Telerik.BlackDragon.Client.Mobile.WebInspector
{
    public interface IWebInspector : IDisposable
    {
        IObservableEnumerable<IInspectableApplication> ConnectedApplications { get; }
    }
}
