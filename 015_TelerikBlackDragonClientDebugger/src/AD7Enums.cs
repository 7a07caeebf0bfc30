/*
 * Gives the debugger's COM enumerator interfaces one array-backed implementation. AD7Enum keeps a
 * fixed array and a read position: Next and Skip advance it, and Reset returns it to zero. Each
 * subclass only binds the element and interface types, and implements its interface through the
 * public methods it inherits, so the base signatures must match the interface members. The
 * property-info subclass adds the out-parameter Next that its interface declares, and the second
 * type parameter only types Clone's result.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    /// <summary>
    /// Walks a fixed array for the debugger's enumerator interfaces; Clone is not supported.
    /// </summary>
    public class AD7Enum<T, TEnum> where TEnum : class
    {
        /// <summary>
        /// The reference is held as given, not copied. Its length fixes the enumeration, and
        /// GetCount reports that full length whatever the position.
        /// </summary>
        private readonly T[] data;
        /// <summary>
        /// Index of the next item to hand out; Next and Skip keep it between 0 and the array
        /// length.
        /// </summary>
        private uint position;

        public AD7Enum(T[] data)
        {
            this.data = data;
        }

        public int Clone(out TEnum ppEnum)
        {
            ppEnum = null;
            return VSConstants.E_NOTIMPL;
        }

        public int GetCount(out uint pcelt)
        {
            pcelt = (uint)this.data.Length;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Copies up to celt items from the current position; S_FALSE when fewer were left.
        /// </summary>
        public int Next(uint celt, T[] rgelt, ref uint celtFetched)
        {
            // rgelt must have room for celt items. Example: with 5 items at position 3, Next(4)
            // copies items 3 and 4, sets celtFetched to 2 and returns S_FALSE.
            uint fetched = 0;
            while (fetched < celt && this.position < this.data.Length)
            {
                rgelt[fetched++] = this.data[this.position++];
            }

            celtFetched = fetched;
            return fetched == celt ? VSConstants.S_OK : VSConstants.S_FALSE;
        }

        public int Reset()
        {
            this.position = 0;
            return VSConstants.S_OK;
        }

        public int Skip(uint celt)
        {
            // Position never exceeds the length, so this unsigned subtraction cannot wrap. With 5
            // items at position 3, Skip(4) moves to 5 and returns S_FALSE, while Skip(2) also
            // reaches 5 but returns S_OK.
            uint left = (uint)this.data.Length - this.position;
            this.position += Math.Min(celt, left);
            return celt <= left ? VSConstants.S_OK : VSConstants.S_FALSE;
        }
    }

    internal class AD7CodeContextEnum : AD7Enum<IDebugCodeContext2, IEnumDebugCodeContexts2>, IEnumDebugCodeContexts2
    {
        public AD7CodeContextEnum(IDebugCodeContext2[] data) : base(data)
        {
        }
    }

    internal class AD7PropertyInfoEnum : AD7Enum<DEBUG_PROPERTY_INFO, IEnumDebugPropertyInfo2>, IEnumDebugPropertyInfo2
    {
        public AD7PropertyInfoEnum(DEBUG_PROPERTY_INFO[] data) : base(data)
        {
        }

        public int Next(uint celt, DEBUG_PROPERTY_INFO[] rgelt, out uint pceltFetched)
        {
            // Zeroed first because an out parameter must be assigned before it can be passed by
            // ref to the base Next, which then overwrites it.
            pceltFetched = 0;
            return this.Next(celt, rgelt, ref pceltFetched);
        }
    }

    internal class AD7ThreadEnum : AD7Enum<IDebugThread2, IEnumDebugThreads2>, IEnumDebugThreads2
    {
        public AD7ThreadEnum(IDebugThread2[] data) : base(data)
        {
        }
    }

    internal class AD7FrameInfoEnum : AD7Enum<FRAMEINFO, IEnumDebugFrameInfo2>, IEnumDebugFrameInfo2
    {
        public AD7FrameInfoEnum(FRAMEINFO[] data) : base(data)
        {
        }
    }

    internal class AD7BoundBreakpointsEnum : AD7Enum<IDebugBoundBreakpoint2, IEnumDebugBoundBreakpoints2>, IEnumDebugBoundBreakpoints2
    {
        public AD7BoundBreakpointsEnum(IDebugBoundBreakpoint2[] data) : base(data)
        {
        }
    }

    internal class AD7ErrorBreakpointsEnum : AD7Enum<IDebugErrorBreakpoint2, IEnumDebugErrorBreakpoints2>, IEnumDebugErrorBreakpoints2
    {
        public AD7ErrorBreakpointsEnum(IDebugErrorBreakpoint2[] data) : base(data)
        {
        }
    }
}
