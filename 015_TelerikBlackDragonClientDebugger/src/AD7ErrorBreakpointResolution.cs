/*
 * Implements the resolution interface the debugger queries for a breakpoint that failed to bind.
 * Both of its queries return E_NOTIMPL without writing to their arrays.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    internal class AD7ErrorBreakpointResolution : IDebugErrorBreakpointResolution2
    {
        public int GetBreakpointType(enum_BP_TYPE[] pBPType)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int GetResolutionInfo(enum_BPERESI_FIELDS dwFields, BP_ERROR_RESOLUTION_INFO[] pErrorResolutionInfo)
        {
            return VSConstants.E_NOTIMPL;
        }
    }
}
