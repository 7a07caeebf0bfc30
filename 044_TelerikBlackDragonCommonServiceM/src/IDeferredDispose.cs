/*
 * Raises DisposeRequested to ask subscribers to dispose the object at a later point.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http
{
    public interface IDeferredDispose
    {
        event EventHandler DisposeRequested;
    }
}
