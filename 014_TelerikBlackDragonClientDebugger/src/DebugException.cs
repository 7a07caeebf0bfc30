/*
 * An exception that carries only a message; it has no constructor taking an inner exception.
 */
using System;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public class DebugException : Exception
    {
        public DebugException(string message)
            : base(message)
        {
        }
    }
}
