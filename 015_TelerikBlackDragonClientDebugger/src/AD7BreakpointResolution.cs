/*
 * Describes where a bound breakpoint landed. It reports the breakpoint as a code breakpoint and,
 * on request, fills in a code context built from the binding's file name and location, plus the
 * program it belongs to.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    internal class AD7BreakpointResolution : IDebugBreakpointResolution2
    {
        private AD7Engine engine;
        private IBreakpointBinding address;
        private AD7DocumentContext documentContext;

        internal AD7BreakpointResolution(AD7Engine engine, IBreakpointBinding address, AD7DocumentContext documentContext)
        {
            this.engine = engine;
            this.address = address;
            this.documentContext = documentContext;
        }

        public int GetBreakpointType(enum_BP_TYPE[] pBPType)
        {
            pBPType[0] = enum_BP_TYPE.BPT_CODE;

            return VSConstants.S_OK;
        }

        public int GetResolutionInfo(enum_BPRESI_FIELDS dwFields, BP_RESOLUTION_INFO[] pBPResolutionInfo)
        {
            // Each requested field is filled and its bit set in dwFields, so the caller can tell
            // which parts of the structure are valid; fields that were not asked for stay
            // untouched.
            if ((dwFields & enum_BPRESI_FIELDS.BPRESI_BPRESLOCATION) != 0)
            {
                BP_RESOLUTION_LOCATION location = new BP_RESOLUTION_LOCATION();
                location.bpType = (uint)enum_BP_TYPE.BPT_CODE;
                // A new memory address is made on each call and tied to the document context. Its
                // COM interface pointer goes into the union member, because the structure holds a
                // raw pointer rather than a managed object.
                var memoryAddress = new AD7MemoryAddress(this.engine, address.Breakpoint.FileName, address.Breakpoint.Location);
                memoryAddress.SetDocumentContext(documentContext);
                location.unionmember1 = Marshal.GetComInterfaceForObject(memoryAddress, typeof(IDebugCodeContext2));
                pBPResolutionInfo[0].bpResLocation = location;
                pBPResolutionInfo[0].dwFields |= enum_BPRESI_FIELDS.BPRESI_BPRESLOCATION;
            }

            if ((dwFields & enum_BPRESI_FIELDS.BPRESI_PROGRAM) != 0)
            {
                // The engine itself is handed out as the program.
                pBPResolutionInfo[0].pProgram = this.engine;
                pBPResolutionInfo[0].dwFields |= enum_BPRESI_FIELDS.BPRESI_PROGRAM;
            }

            return VSConstants.S_OK;
        }
    }
}
