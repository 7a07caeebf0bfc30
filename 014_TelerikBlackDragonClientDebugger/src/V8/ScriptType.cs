/*
 * Flags whose bits combine, for example Native | Normal = 5.
 */
using System;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    [Flags]
    public enum ScriptType
    {
        Native = 1,
        Extension = 2,
        Normal = 4
    }
}
