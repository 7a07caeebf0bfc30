/*
 * Drives Visual Studio UI contexts from the extension's debugging-enabled state. Each context is
 * named by GUID, turned into a cookie through IVsMonitorSelection, then read or set; a zero cookie
 * makes a read return false and a write do nothing. EnableDebugging and DisableDebugging post the
 * change through the imported SynchronizationContext instead of applying it at once. The monitor
 * is fetched in OnImportsSatisfied, so that must run before any other member is used.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.ComponentModel.Composition;
using System.Threading;

namespace Telerik.BlackDragon.Client.DebuggerEngine.Services
{
    [Export(typeof(IDebuggerStatusService))]
    class DebuggerStatusService : IDebuggerStatusService, IPartImportsSatisfiedNotification
    {
        private IVsMonitorSelection monitorSelection;

        [Import]
        public ISelnoRex SelnoRex { get; set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        public void OnImportsSatisfied()
        {
            //The IVsMonitorSelection can be requested only after the package imports are satisfied, i.e. Site is non-null.
            this.monitorSelection = (IVsMonitorSelection)this.SelnoRex.GetService(typeof(SVsShellMonitorSelection));
        }

        public bool IsNotBuildingAndNotDebugging()
        {
            return this.GetContextStatus(VSConstants.UICONTEXT.NotBuildingAndNotDebugging_guid);
        }

        public void EnableDebugging()
        {
            this.SynchronizationContext.Post(() => { this.SetDebuggingStatus(true); });
        }

        public void DisableDebugging()
        {
            this.SynchronizationContext.Post(() => { this.SetDebuggingStatus(false); });
        }

        /// <summary>
        /// Disabling marks the solution as building and enabling clears that. The two
        /// not-building-and-not-debugging contexts turn on only when enabled and the Debugging
        /// context is not active, so enabling during a debug session leaves both off.
        /// </summary>
        private void SetDebuggingStatus(bool isEnabled)
        {
            this.SetContextStatus(VSConstants.UICONTEXT.SolutionBuilding_guid, !isEnabled);

            bool debuggerIsActive = this.GetContextStatus(VSConstants.UICONTEXT.Debugging_guid);

            this.SetContextStatus(VSConstants.UICONTEXT.NotBuildingAndNotDebugging_guid, isEnabled && !debuggerIsActive);

            this.SetContextStatus(VSConstants.UICONTEXT.SolutionExistsAndNotBuildingAndNotDebugging_guid, isEnabled && !debuggerIsActive);
        }

        private bool TryGetContextCookie(Guid contextGuid, out uint contextCookie)
        {
            ErrorHandler.ThrowOnFailure(this.monitorSelection.GetCmdUIContextCookie(ref contextGuid, out contextCookie));

            // A zero cookie counts as an unavailable context, while a failing HRESULT from the
            // call itself throws.
            return contextCookie != 0;
        }

        private bool GetContextStatus(Guid contextGuid)
        {
            uint context;
            if (this.TryGetContextCookie(contextGuid, out context))
            {
                int isActive;
                ErrorHandler.ThrowOnFailure(this.monitorSelection.IsCmdUIContextActive(context, out isActive));

                return Convert.ToBoolean(isActive);
            }

            return false;
        }

        private void SetContextStatus(Guid contextGuid, bool contextValue)
        {
            uint context;
            if (this.TryGetContextCookie(contextGuid, out context))
            {
                int value = Convert.ToInt32(contextValue);
                ErrorHandler.ThrowOnFailure(this.monitorSelection.SetCmdUIContext(context, value));
            }
        }
    }
}
