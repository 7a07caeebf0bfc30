/*
 * A key type that requires typed equality and declares its own hash code.
 */
using System;

namespace Telerik.BlackDragon.Client.Documents
{
    public interface IUniqueKey<T> : IEquatable<T>
    {
        int GetHashCode();
    }
}
