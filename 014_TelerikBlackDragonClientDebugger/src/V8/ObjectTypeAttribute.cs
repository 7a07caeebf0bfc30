/*
 * Tags an enum member with the class that TryGetType returns for it during deserialization.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using System;

    internal class ObjectTypeAttribute : Attribute
    {
        public Type Type { get; private set; }

        public ObjectTypeAttribute(Type type)
        {
            Type = type;
        }
    }
}
