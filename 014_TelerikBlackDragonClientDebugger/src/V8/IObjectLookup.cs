/*
 * Exposes the content descriptors returned by an object lookup.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    internal interface IObjectLookup
    {
        IEnumerable<ContentDescriptor> Objects { get; }
    }
}
