/*
 * Defines event argument types that carry the parameters of solution and project lifecycle
 * notifications, one type per notification. Integer flags are turned into booleans with
 * Convert.ToBoolean, so any nonzero value reads as true; for example, an fRemoving of 1 gives
 * IsRemoving true. Types that derive from SolutionCancelableEventArgs, and
 * SolutionQueryCloseEventArgs, expose a settable Cancel for handlers to write.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;

namespace Telerik.BlackDragon.Client.Services.SolutionListener {
    #region Event Args

    /// <summary>
    /// The constructor is protected, so only the derived types are created.
    /// </summary>
    public abstract class SolutionEventArgs : EventArgs {
        protected SolutionEventArgs() { }
    }

    public class SolutionLoadProjectBatchEventArgs : SolutionEventArgs {
        public bool IsBatchLoadedInTheBackground { get; private set; }

        public SolutionLoadProjectBatchEventArgs(bool fIsBackgroundIdleBatch) {
            this.IsBatchLoadedInTheBackground = fIsBackgroundIdleBatch;
        }
    }

    /// <summary>
    /// Shared by the load and unload arguments; the constructor takes the real hierarchy first and
    /// the stub second.
    /// </summary>
    public class SolutionLoadUnloadProjectEventArgs : SolutionEventArgs {
        public IVsHierarchy RealHierarchy { get; private set; }
        public IVsHierarchy StubHierarchy { get; private set; }

        public SolutionLoadUnloadProjectEventArgs(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy) {
            this.RealHierarchy = pRealHierarchy;
            this.StubHierarchy = pStubHierarchy;
        
        }
    }

    /// <summary>
    /// Cancel starts false and, unlike the other properties, can be set after construction.
    /// </summary>
    public class SolutionCancelableEventArgs : SolutionEventArgs {
        public bool Cancel { get; set; }
    }

    public class SolutionQueryUnloadProjectEventArgs : SolutionCancelableEventArgs {
        public IVsHierarchy RealHierarchy { get; private set; }

        public SolutionQueryUnloadProjectEventArgs(IVsHierarchy pRealHierarchy) {
            this.RealHierarchy = pRealHierarchy;
        }
    }

    public class SolutionUnloadProjectEventArgs : SolutionLoadUnloadProjectEventArgs {
        public SolutionUnloadProjectEventArgs(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy) : base(pRealHierarchy, pStubHierarchy) { }
    }

    public class SolutionQueryCloseProjectEventArgs : SolutionCancelableEventArgs {
        public IVsHierarchy Hierarchy { get; private set; }
        public bool IsRemoving { get; private set; }

        public SolutionQueryCloseProjectEventArgs(IVsHierarchy pHierarchy, int fRemoving) {
            this.Hierarchy = pHierarchy;
            this.IsRemoving = Convert.ToBoolean(fRemoving);
        }
    }

    public class SolutionCloseProjectEventArgs : SolutionEventArgs {
        public IVsHierarchy Hierarchy { get; private set; }
        public bool IsRemoved { get; private set; }

        public SolutionCloseProjectEventArgs(IVsHierarchy pHierarchy, int fRemoved) {
            this.Hierarchy = pHierarchy;
            this.IsRemoved = Convert.ToBoolean(fRemoved);
        }
    }

    public class SolutionOpenProjectEventArgs : SolutionEventArgs {
        public IVsHierarchy Hierarchy { get; private set; }
        public bool IsAdded { get; private set; }

        public SolutionOpenProjectEventArgs(IVsHierarchy pHierarchy, int fAdded) {
            this.Hierarchy = pHierarchy;
            this.IsAdded = Convert.ToBoolean(fAdded);
        }
    }

    /// <summary>
    /// Takes the stub hierarchy first and the real one second, then swaps them when calling the
    /// base constructor so each ends up in the matching property. SolutionUnloadProjectEventArgs
    /// takes them in the base order.
    /// </summary>
    public class SolutionLoadProjectEventArgs : SolutionLoadUnloadProjectEventArgs {
        public SolutionLoadProjectEventArgs(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy) : base(pRealHierarchy, pStubHierarchy) { }
    }

    /// <summary>
    /// ShouldDelayLoadToNextIdle starts false and can be set by handlers.
    /// </summary>
    public class SolutionQueryLoadProjectBatchEventArgs : SolutionEventArgs {
        public bool ShouldDelayLoadToNextIdle {get;set;}
    }

    /// <summary>
    /// Base for the solution-level notifications; Reserved holds the pUnkReserved object exactly as
    /// received.
    /// </summary>
    public class SolutionReservedEventArgs : SolutionEventArgs {
        public object Reserved { get; private set; }

        public SolutionReservedEventArgs(object pUnkReserved) {
            this.Reserved = pUnkReserved;
        }
    }

    /// <summary>
    /// Adds its own settable Cancel rather than deriving from SolutionCancelableEventArgs, because
    /// it already derives from SolutionReservedEventArgs.
    /// </summary>
    public class SolutionQueryCloseEventArgs : SolutionReservedEventArgs {
        public bool Cancel { get; set; }

        public SolutionQueryCloseEventArgs(object pUnkReserved) : base(pUnkReserved) { }
    }

    public class SolutionCloseEventArgs : SolutionReservedEventArgs {
        public SolutionCloseEventArgs(object pUnkReserved) : base(pUnkReserved) { }
    }

    public class SolutionAfterOpenEventArgs : SolutionReservedEventArgs {
        public bool IsNewSolution { get; private set; }

        public SolutionAfterOpenEventArgs(object pUnkReserved, int fNewSolution) : base(pUnkReserved) {
            this.IsNewSolution = Convert.ToBoolean(fNewSolution);
        }
    }

    /// <summary>
    /// Carries only the file name string, with no reserved object, so it derives directly from
    /// SolutionEventArgs.
    /// </summary>
    public class SolutionBeforeOpenEventArgs : SolutionEventArgs {
        public string SolutionFileName { get; private set; }

        public SolutionBeforeOpenEventArgs(string pszSolutionFilename) {
            this.SolutionFileName = pszSolutionFilename;
        }
    }

    #endregion
}
