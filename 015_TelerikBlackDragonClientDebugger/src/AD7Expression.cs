namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    /// <summary>
    /// An expression typed in a watch or immediate window, evaluated on the device in its frame.
    /// </summary>
    public class AD7Expression : IDebugExpression2
    {
        private readonly AD7StackFrame frame;
        private readonly string expression;

        public AD7Expression(AD7StackFrame frame, string expression)
        {
            this.frame = frame;
            this.expression = expression;
        }

        public int EvaluateAsync(enum_EVALFLAGS dwFlags, IDebugEventCallback2 pExprCallback)
        {
            return VSConstants.E_NOTIMPL;
        }

        public int Abort()
        {
            return VSConstants.E_NOTIMPL;
        }

        /// <summary>
        /// Fails when the device gives no answer within the debugger's timeout.
        /// </summary>
        public int EvaluateSync(enum_EVALFLAGS dwFlags, uint dwTimeout, IDebugEventCallback2 pExprCallback, out IDebugProperty2 ppResult)
        {
            ppResult = null;
            IEvaluationResult result;
            if (!this.frame.Engine.DeadlocksMitigationService.TryRun(() => this.frame.StackFrame.ExecuteAsync(this.expression), (int)dwTimeout, out result))
            {
                return VSConstants.E_FAIL;
            }

            ppResult = new AD7Property(this.frame, result);
            return VSConstants.S_OK;
        }
    }
}
