/*
 * Turns HRESULTs into exceptions and reads a process's system id through the debugger interop
 * interfaces. Any value other than S_OK counts as failure, including S_FALSE.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    static class EngineUtils
    {
        public static void CheckOk(int hr)
        {
            if (hr != VSConstants.S_OK)
            {
                // Throws the exception that the runtime maps to this HRESULT, unlike RequireOk,
                // which always throws InvalidOperationException.
                Marshal.ThrowExceptionForHR(hr);
            }
        }

        public static void RequireOk(int hr)
        {
            if (hr != VSConstants.S_OK)
            {
                throw new InvalidOperationException();
            }
        }

        public static int GetProcessId(IDebugProcess2 process)
        {
            var pid = new AD_PROCESS_ID[1];
            RequireOk(process.GetPhysicalProcessId(pid));
            // Ids of any kind other than a system process id are reported as 0.
            if (pid[0].ProcessIdType != (uint)enum_AD_PROCESS_ID.AD_PROCESS_ID_SYSTEM)
            {
                return 0;
            }
            return (int)pid[0].dwProcessId;
        }

        /// <summary>
        /// Looks up the program's process first; a failing GetProcess throws
        /// InvalidOperationException before any id is read.
        /// </summary>
        public static int GetProcessId(IDebugProgram2 program)
        {
            IDebugProcess2 process;
            RequireOk(program.GetProcess(out process));
            return GetProcessId(process);
        }
    }
}
