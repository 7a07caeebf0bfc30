/*
 * Turns Visual Studio's COM solution and project-load callbacks into ordinary .NET events. When
 * MEF has filled its imports, the class fetches the solution service and registers itself as the
 * event sink, keeping the returned cookie. It also ties its cleanup to the imported SelnoRex's
 * Disposing event, and that cleanup unregisters the sink with the same cookie. Each
 * IVsSolutionEvents or IVsSolutionLoadEvents callback wraps its arguments in an event-args object,
 * raises the matching event through EventHelper and returns S_OK. The query callbacks read a flag
 * back from their args after the handlers run and write it to the out or ref parameter Visual
 * Studio reads.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Services.SolutionListener
{
    [Export(typeof(ISolutionListenerService))]
    public class SolutionListenerService
        : ISolutionListenerService
        , IPartImportsSatisfiedNotification
        , IVsSolutionEvents
        , IVsSolutionLoadEvents
    {
        /// <summary>
        /// Registration handle from AdviseSolutionEvents; OnDisposing hands it back to
        /// UnadviseSolutionEvents, so it must not change between the two calls.
        /// </summary>
        private uint cookie;
        private IVsSolution solutionService;

        public event EventHandler<SolutionBeforeOpenEventArgs> BeforeOpenSolution;
        public event EventHandler<SolutionAfterOpenEventArgs> AfterOpenSolution;
        public event EventHandler<SolutionCloseEventArgs> BeforeCloseSolution;
        public event EventHandler<SolutionCloseEventArgs> AfterCloseSolution;
        public event EventHandler<SolutionQueryCloseEventArgs> QueryCloseSolution;
        public event EventHandler BeforeBackgroundSolutionLoadBegins;
        public event EventHandler AfterBackgroundSolutionLoadComplete;
        public event EventHandler<SolutionQueryLoadProjectBatchEventArgs> QueryBackgroundLoadProjectBatch;
        public event EventHandler<SolutionLoadProjectEventArgs> AfterLoadProject;
        public event EventHandler<SolutionOpenProjectEventArgs> AfterOpenProject;
        public event EventHandler<SolutionCloseProjectEventArgs> BeforeCloseProject;
        public event EventHandler<SolutionQueryCloseProjectEventArgs> QueryCloseProject;
        public event EventHandler<SolutionUnloadProjectEventArgs> BeforeUnloadProject;
        public event EventHandler<SolutionQueryUnloadProjectEventArgs> QueryUnloadProject;
        public event EventHandler<SolutionLoadProjectBatchEventArgs> BeforeLoadProjectBatch;
        public event EventHandler<SolutionLoadProjectBatchEventArgs> AfterLoadProjectBatch;
        public event EventHandler Disposing;

        /// <summary>
        /// Set by MEF before OnImportsSatisfied runs; both the service lookup and the shutdown hook
        /// go through it.
        /// </summary>
        [Import]
        public ISelnoRex SelnoRex { get; set; }

        public void OnImportsSatisfied()
        {
            this.solutionService = this.SelnoRex.GetService<IVsSolution, SVsSolution>();
            // ThrowOnFailure turns a failing HRESULT into an exception, so a failed registration
            // aborts import instead of leaving an unused cookie.
            ErrorHandler.ThrowOnFailure(this.solutionService.AdviseSolutionEvents(this, out this.cookie));
            // The host's Disposing event leads to OnDisposing, which relies on the cookie stored
            // on the previous line.
            EventHelper.HandleOnce(
                handler: (o, e) => OnDisposing(),
                attach: (handler) => this.SelnoRex.Disposing += handler,
                detach: (handler) => this.SelnoRex.Disposing -= handler);
        }

        public int OnBeforeOpenSolution(string pszSolutionFilename)
        {
            return RaiseEvent(this.BeforeOpenSolution, () => new SolutionBeforeOpenEventArgs(pszSolutionFilename));
        }

        public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
        {
            return RaiseEvent(this.AfterOpenSolution, () => new SolutionAfterOpenEventArgs(pUnkReserved, fNewSolution));
        }

        public int OnBeforeCloseSolution(object pUnkReserved)
        {
            return RaiseEvent(this.BeforeCloseSolution, () => new SolutionCloseEventArgs(pUnkReserved));
        }

        public int OnAfterCloseSolution(object pUnkReserved)
        {
            return RaiseEvent(this.AfterCloseSolution, () => new SolutionCloseEventArgs(pUnkReserved));
        }

        public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
        {
            // The factory lambda assigns args, so any change a handler makes to Cancel is visible
            // after RaiseEvent returns; if the factory is never called, args stays null.
            SolutionQueryCloseEventArgs args = null;

            var retVal = RaiseEvent(this.QueryCloseSolution, () => args = new SolutionQueryCloseEventArgs(pUnkReserved));

            // Convert.ToInt32 maps true to 1 and false to 0, so a handler setting Cancel = true
            // reports pfCancel = 1; with no args object the answer is 0, meaning do not cancel.
            pfCancel = args != null ? Convert.ToInt32(args.Cancel) : 0;

            return retVal;
        }

        public int OnBeforeBackgroundSolutionLoadBegins()
        {
            return RaiseEvent(this.BeforeBackgroundSolutionLoadBegins);
        }

        public int OnAfterBackgroundSolutionLoadComplete()
        {
            return RaiseEvent(this.AfterBackgroundSolutionLoadComplete);
        }

        public int OnQueryBackgroundLoadProjectBatch(out bool pfShouldDelayLoadToNextIdle)
        {
            SolutionQueryLoadProjectBatchEventArgs args = null;

            // Same capture pattern as OnQueryCloseSolution, here reading back the delay flag
            // instead of Cancel.
            var retVal = RaiseEvent(this.QueryBackgroundLoadProjectBatch, () => args = new SolutionQueryLoadProjectBatchEventArgs());

            // Without an args object the load is not delayed, so the batch proceeds on this pass.
            pfShouldDelayLoadToNextIdle = args != null ? args.ShouldDelayLoadToNextIdle : false;

            return retVal;
        }

        public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
        {
            return RaiseEvent(this.AfterLoadProject, () => new SolutionLoadProjectEventArgs(pStubHierarchy, pRealHierarchy));
        }

        public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
        {
            return RaiseEvent(this.AfterOpenProject, () => new SolutionOpenProjectEventArgs(pHierarchy, fAdded));
        }

        public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
        {
            return RaiseEvent(this.BeforeCloseProject, () => new SolutionCloseProjectEventArgs(pHierarchy, fRemoved));
        }

        public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
        {
            SolutionQueryCloseProjectEventArgs args = null;

            // fRemoving is forwarded unchanged; only Cancel is read back afterwards.
            var retVal = RaiseEvent(this.QueryCloseProject, () => args = new SolutionQueryCloseProjectEventArgs(pHierarchy, fRemoving));

            pfCancel = args != null ? Convert.ToInt32(args.Cancel) : 0;

            return retVal;
        }

        public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
        {
            return RaiseEvent(this.BeforeUnloadProject, () => new SolutionUnloadProjectEventArgs(pRealHierarchy, pStubHierarchy));
        }

        public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
        {
            SolutionQueryUnloadProjectEventArgs args = null;

            var retVal = RaiseEvent(this.QueryUnloadProject, () => args = new SolutionQueryUnloadProjectEventArgs(pRealHierarchy));

            // As with the other query callbacks, 1 asks Visual Studio to stop the unload and 0
            // lets it continue.
            pfCancel = args != null ? Convert.ToInt32(args.Cancel) : 0;

            return retVal;
        }

        public int OnBeforeLoadProjectBatch(bool fIsBackgroundIdleBatch)
        {
            return RaiseEvent(this.BeforeLoadProjectBatch, () => new SolutionLoadProjectBatchEventArgs(fIsBackgroundIdleBatch));
        }

        public int OnAfterLoadProjectBatch(bool fIsBackgroundIdleBatch)
        {
            return RaiseEvent(this.AfterLoadProjectBatch, () => new SolutionLoadProjectBatchEventArgs(fIsBackgroundIdleBatch));
        }

        /// <summary>
        /// Disposing subscribers run while the sink is still registered; the unadvise comes second,
        /// and a failing HRESULT from it becomes an exception.
        /// </summary>
        private void OnDisposing()
        {
            EventHelper.RaiseEvent(this, this.Disposing);
            ErrorHandler.ThrowOnFailure(this.solutionService.UnadviseSolutionEvents(this.cookie));
        }

        /// <summary>
        /// Used for the two callbacks whose events carry no data; it returns S_OK once EventHelper
        /// returns, so the result never reflects what handlers did.
        /// </summary>
        private int RaiseEvent(EventHandler handler)
        {
            EventHelper.RaiseEvent(this, handler);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Args are passed as a factory rather than an instance, which the query callbacks depend
        /// on to capture the object handlers see. The result is always S_OK once EventHelper
        /// returns.
        /// </summary>
        private int RaiseEvent<TArgs>(EventHandler<TArgs> handler, Func<TArgs> getArgs) where TArgs : EventArgs
        {
            EventHelper.RaiseEvent<TArgs>(this, handler, getArgs);
            return VSConstants.S_OK;
        }
    }
}
