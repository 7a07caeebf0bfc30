/*
 * LINQ helpers over a connectivity object container: they enumerate its objects, keep those
 * castable to the requested type and, optionally, return the first one that matches a predicate.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.DeviceConnectivity.Interop;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    /// <summary>
    /// Provides a set of LINQ-to-CC-type methods for traversing ICcObjectContainer instances.
    /// </summary>
    internal static class ObjectContainerExtensions
    {
        public static T FirstOrDefault<T>(this ICcObjectContainer objectContainer, System.Func<T, bool> predicate)
        {
            // For an interface T, this returns null when no object matches.
            return objectContainer.ObjectsOfType<T>()
                .FirstOrDefault(predicate);
        }

        public static IEnumerable<T> ObjectsOfType<T>(this ICcObjectContainer objectContainer)
        {
            return objectContainer
                .EnumerateObjects()
                .OfType<T>();
        }
    }
}
