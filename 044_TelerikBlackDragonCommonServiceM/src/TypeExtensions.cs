using System;
using System.Collections.Generic;
using System.ComponentModel;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class TypeExtensions {
    /// <summary>
    /// The generic arguments of a generic type (Task&lt;T&gt; gives T), otherwise the type itself.
    /// </summary>
    public static IEnumerable<Type> GetUnderlyingTypes(this Type type) {
        return type.IsGenericType ? type.GetGenericArguments() : new[] { type };
    }
}
