namespace Telerik.BlackDragon.Common.Obfuscation
{
    using System;

    /// <summary>
    /// Marks a type whose name must stay as written in the shipped assembly (for example, because
    /// it is bound or serialized by name).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Enum, Inherited = false)]
    public sealed class DoNotObfuscateTypeAttribute : Attribute
    {
    }
}
