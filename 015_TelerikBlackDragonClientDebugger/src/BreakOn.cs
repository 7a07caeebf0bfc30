/*
 * Holds a breakpoint's hit condition; the constructor rejects a count of zero for every kind
 * except Always, which keeps the Mod check from dividing by zero.
 */
using System;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public sealed class BreakOn
    {
        public uint Count { get; private set; }

        public BreakOnKind Kind { get; private set; }

        public BreakOn(BreakOnKind kind, uint count)
        {
            if (kind != BreakOnKind.Always && count < 1)
            {
                throw new ArgumentException("Invalid BreakOn count");
            }

            this.Kind = kind;
            this.Count = count;
        }
    }
}
