/*
 * Wraps an engine-side IThread so the Visual Studio debugger can treat it as an IDebugThread2.
 * Each EnumFrameInfo call fetches the frames again through the engine's
 * DeadlocksMitigationService. It wraps each frame in a new AD7StackFrame, fills one FRAMEINFO per
 * frame, and hands the array to the debugger in an AD7FrameInfoEnum. The id and name are read
 * straight from the wrapped thread, and GetProgram returns the engine itself. Renaming,
 * suspending, resuming, set-next-statement and logical threads are not offered.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System.Linq;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    /// <summary>
    /// A thread of the process model as the debugger sees it; its frames are read from the device
    /// each time the debugger asks.
    /// </summary>
    public class AD7Thread : IDebugThread2
    {
        /// <summary>
        /// Passed to every stack frame this thread creates, and also returned from GetProgram as
        /// the program that owns the thread.
        /// </summary>
        private readonly AD7Engine engine;

        internal AD7Thread(AD7Engine engine, IThread thread)
        {
            this.engine = engine;
            this.Thread = thread;
        }

        public IThread Thread { get; private set; }

        public int EnumFrameInfo(enum_FRAMEINFO_FLAGS dwFieldSpec, uint nRadix, out IEnumDebugFrameInfo2 ppEnum)
        {
            // Get hands back the frames themselves rather than a task, so this synchronous COM
            // method can build its result from them directly.
            var frames = this.engine.DeadlocksMitigationService.Get(() => this.Thread.GetFramesAsync());
            var frameInfos = frames.Select(frame =>
            {
                FRAMEINFO frameInfo;
                // A fresh AD7StackFrame is built for each frame on each call. It fills only the
                // fields that dwFieldSpec asks for.
                new AD7StackFrame(this.engine, this, frame).SetFrameInfo(dwFieldSpec, out frameInfo);
                return frameInfo;
            });
            // ToArray runs the lazy Select here, once, so the frames are wrapped now and not again
            // each time the enumerator is walked.
            ppEnum = new AD7FrameInfoEnum(frameInfos.ToArray());
            return VSConstants.S_OK;
        }

        public int GetName(out string pbstrName)
        {
            pbstrName = this.Thread.Name;
            return VSConstants.S_OK;
        }

        public int SetThreadName(string pszName)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int GetProgram(out IDebugProgram2 ppProgram)
        {
            ppProgram = this.engine;
            return VSConstants.S_OK;
        }

        public int CanSetNextStatement(IDebugStackFrame2 pStackFrame, IDebugCodeContext2 pCodeContext)
        {
            // S_FALSE tells the debugger that the next statement can never be moved on this
            // thread.
            return VSConstants.S_FALSE;
        }

        public int SetNextStatement(IDebugStackFrame2 pStackFrame, IDebugCodeContext2 pCodeContext)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int GetThreadId(out uint pdwThreadId)
        {
            pdwThreadId = (uint)this.Thread.Id;
            return VSConstants.S_OK;
        }

        public int Suspend(out uint pdwSuspendCount)
        {
            pdwSuspendCount = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int Resume(out uint pdwSuspendCount)
        {
            pdwSuspendCount = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int GetThreadProperties(enum_THREADPROPERTY_FIELDS dwFields, THREADPROPERTIES[] ptp)
        {
            // Each requested field is filled into ptp[0], and its flag is OR'd into dwFields so
            // the caller knows which values are valid. ptp must hold at least one element.
            if ((dwFields & enum_THREADPROPERTY_FIELDS.TPF_ID) != 0)
            {
                ptp[0].dwThreadId = (uint)this.Thread.Id;
                ptp[0].dwFields |= enum_THREADPROPERTY_FIELDS.TPF_ID;
            }

            if ((dwFields & enum_THREADPROPERTY_FIELDS.TPF_NAME) != 0)
            {
                ptp[0].bstrName = this.Thread.Name;
                ptp[0].dwFields |= enum_THREADPROPERTY_FIELDS.TPF_NAME;
            }

            return VSConstants.S_OK;
        }

        public int GetLogicalThread(IDebugStackFrame2 pStackFrame, out IDebugLogicalThread2 ppLogicalThread)
        {
            // The out parameter must still be assigned, so it is set to null alongside E_NOTIMPL.
            ppLogicalThread = null;
            return VSConstants.E_NOTIMPL;
        }
    }
}
