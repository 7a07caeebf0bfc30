/*
 * Finds descriptors in an IObjectLookup by handle, given either as an int or as an
 * ObjectReference. Every overload ends in the linear FirstOrDefault search of the first one. The
 * generic forms cast with as, so a descriptor of a different class yields null just like a missing
 * one. The Try forms turn that null into false.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using System.Linq;

    internal static class LookupExtensions
    {
        public static ContentDescriptor GetObject(this IObjectLookup lookup, int handle)
        {
            // Linear scan; if two entries share a handle, the first one wins.
            return lookup.Objects.FirstOrDefault(content => content.Handle == handle);
        }

        public static ContentDescriptor GetObject(this IObjectLookup lookup, ObjectReference reference)
        {
            // The reference must be non-null, because its Handle is read directly.
            return lookup.GetObject(reference.Handle);
        }

        public static TObject GetObject<TObject>(this IObjectLookup lookup, int handle)
            where TObject : ContentDescriptor
        {
            // For example, if handle 5 holds a plain ContentDescriptor,
            // GetObject<FunctionDescriptor>(lookup, 5) returns null.
            return lookup.GetObject(handle) as TObject;
        }

        public static TObject GetObject<TObject>(this IObjectLookup lookup, ObjectReference reference)
            where TObject : ContentDescriptor
        {
            return lookup.GetObject<TObject>(reference.Handle);
        }

        public static bool TryGetObject(this IObjectLookup lookup, int handle, out ContentDescriptor content)
        {
            content = lookup.GetObject(handle);
            return content != null;
        }

        public static bool TryGetObject(this IObjectLookup lookup, ObjectReference reference, out ContentDescriptor content)
        {
            return lookup.TryGetObject(reference.Handle, out content);
        }

        public static bool TryGetObject<TObject>(this IObjectLookup lookup, int handle, out TObject content)
            where TObject : ContentDescriptor
        {
            content = lookup.GetObject<TObject>(handle);
            return content != null;
        }

        public static bool TryGetObject<TObject>(this IObjectLookup lookup, ObjectReference reference, out TObject content)
            where TObject : ContentDescriptor
        {
            // Type inference on the out TObject argument routes this call to the generic int
            // overload.
            return lookup.TryGetObject(reference.Handle, out content);
        }
    }
}
