/*
 * Turns the IDE's current selection into project nodes and project items, and raises
 * SelectionChanged whenever the shell reports a new selection. MEF sets the imports and then calls
 * OnImportsSatisfied, which takes the DTE from SelnoRex and subscribes to application startup and
 * exit. On startup the shell selection monitor is fetched and a nested listener is registered with
 * it; on exit both subscriptions are removed and the listener is disposed. Selected projects come
 * from the shell monitor, falling back to Solution Explorer items or to the only project of a
 * one-project solution. Active projects come from the DTE's active projects, with the same
 * one-project fallback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudioTools;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.Logging;
using EnvDTE80;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof(ISolutionExplorerSelectionService))]
    internal class SolutionExplorerSelectionService : ISolutionExplorerSelectionService, IPartImportsSatisfiedNotification
    {
        #region Fields

        /// <summary>
        /// Backing delegate for SelectionChanged, invoked by OnSelectionChanged with
        /// EventArgs.Empty.
        /// </summary>
        private EventHandler selectionChanged;
        /// <summary>
        /// Stays null until OnApplicationStartup runs; while it is null, SelectedProjects yields
        /// nothing.
        /// </summary>
        private IVsMonitorSelection monitorSelection;
        /// <summary>
        /// Listener registered with monitorSelection; disposed and cleared when the application
        /// exits.
        /// </summary>
        private VsSelectionEvents selectionEventsHelper;

        /// <summary>
        /// Assigned in OnImportsSatisfied and read by the Solution Explorer, active-project and
        /// single-project lookups.
        /// </summary>
        private DTE2 dte;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the current projects selected in the solution explorer.
        /// </summary>
        /// <value>
        /// The current projects.
        /// </value>
        public IEnumerable<CommonProjectNode> SelectedProjects
        {
            // Lazy iterator: each enumeration queries the selection afresh, and the COM pointers
            // it obtains are released when the enumeration finishes or its enumerator is disposed.
            get { return this.GetSelectedProjects(); }
        }

        /// <summary>
        /// Gets the selected project items.
        /// </summary>
        /// <value>
        /// The selected project items.
        /// </value>
        public IEnumerable<Microsoft.VisualStudioTools.Project.Automation.OAProjectItem> SelectedProjectItems
        {
            // Solution Explorer items whose Object is not an OAProjectItem are dropped.
            get { return this.GetSelectedProjectItems(); }
        }

        /// <summary>
        /// Occurs when the selection has changed.
        /// </summary>
        public event EventHandler SelectionChanged
        {
            add { this.selectionChanged += value; }
            remove { this.selectionChanged -= value; }
        }

        /// <summary>
        /// Gets the active projects.
        /// </summary>
        /// <value>
        /// The active projects.
        /// </value>
        public IEnumerable<CommonProjectNode> ActiveProjects
        {
            get
            {
                // ToArray takes a snapshot, unlike SelectedProjects, which is re-evaluated on
                // every enumeration.
                return this.GetActiveProjects().ToArray();
            }
        }

        /// <summary>
        /// Gets or sets the application service.
        /// </summary>
        /// <value>
        /// The application service.
        /// </value>
        [Import]
        public IApplicationService ApplicationService
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        [Import]
        public ILogger Logger
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the selnorex.
        /// </summary>
        /// <value>
        /// The selnorex.
        /// </value>
        [Import]
        public ISelnoRex SelnoRex
        {
            get;
            set;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The shell returns either a single item (hierarchy plus item id) or a multi-selection
        /// object. Each case is mapped to projects, with fallbacks when the single item is not
        /// itself a project.
        /// </summary>
        private IEnumerable<CommonProjectNode> GetSelectedProjects()
        {
            IVsMonitorSelection monSelection = this.monitorSelection;
            if (monSelection != null)
            {
                // Both pointers start at zero so that the finally block releases only those the
                // shell actually returned.
                IntPtr hierarchyPtr = IntPtr.Zero, selectionContainerPtr = IntPtr.Zero;
                uint selectionItemId;
                IVsMultiItemSelect multiItemSelect = null;

                try
                {
                    // Under COM rules these out pointers carry a reference owned by the caller. If
                    // the call fails, ThrowOnFailure throws before anything is yielded, and the
                    // finally block still runs.
                    ErrorHandler.ThrowOnFailure(monSelection.GetCurrentSelection(out hierarchyPtr, out selectionItemId, out multiItemSelect, out selectionContainerPtr));

                    if (hierarchyPtr != IntPtr.Zero)
                    {
                        IVsHierarchy hierarchy = Marshal.GetObjectForIUnknown(hierarchyPtr) as IVsHierarchy;

                        // VSITEMID_SELECTION marks a multi-selection; any other id names a single
                        // item in the hierarchy.
                        if (selectionItemId != Microsoft.VisualStudio.VSConstants.VSITEMID_SELECTION)
                        {
                            // Single item selection.
                            EnvDTE.Project project = hierarchy.GetProjectOrDefault();
                            if (project != null)
                            {
                                yield return project.GetCommonProject();
                                // A single selection yields at most one project.
                                yield break;
                            }

                            // The selection is not a project, fall back to the solution explorer selection.
                            var uiHierarchySelection = this.GetFirstSelectedItemSafe();

                            // Only the first Solution Explorer item is consulted; if it maps to no
                            // project either, nothing is yielded.
                            if (uiHierarchySelection != null)
                            {
                                var singleSelection = uiHierarchySelection.GetProjectOrDefault();

                                if (singleSelection != null)
                                {
                                    yield return singleSelection.GetCommonProject();
                                    yield break;
                                }
                            }
                        }
                        else if (multiItemSelect != null)
                        {
                            // This is a multi selection.
                            uint itemsCount = 0;
                            int isSingleSelect;

                            // GetSelectionInfo reports how many items are selected and whether
                            // they all lie in one hierarchy.
                            ErrorHandler.ThrowOnFailure(multiItemSelect.GetSelectionInfo(out itemsCount, out isSingleSelect));

                            bool isPrimaryHierarchy = isSingleSelect != 0;
                            // A multi-selection spread over several hierarchies is always read; a
                            // single-hierarchy one is read when that hierarchy is available.
                            if (!isPrimaryHierarchy || hierarchy != null)
                            {
                                // The array is sized from the reported count; a count of zero
                                // leaves it empty and nothing is yielded.
                                var multiItemsSelected = new VSITEMSELECTION[itemsCount];
                                // With GSI_fOmitHierPtrs the entries come back without pHier, so
                                // the ?? below substitutes the shared hierarchy. Without the flag
                                // each entry carries its own hierarchy.
                                uint flags = isPrimaryHierarchy ? (uint)__VSGSIFLAGS.GSI_fOmitHierPtrs : 0;

                                ErrorHandler.ThrowOnFailure(multiItemSelect.GetSelectedItems(flags, itemsCount, multiItemsSelected));
                                foreach (VSITEMSELECTION vsItemSel in multiItemsSelected)
                                {
                                    // The entry's item id is not read, so each entry maps to the
                                    // project of its hierarchy. For example, two files selected in
                                    // project A yield A twice.
                                    var selectedProject = (vsItemSel.pHier ?? hierarchy).GetProjectOrDefault();
                                    var selectedCommonProject = selectedProject != null ? selectedProject.GetCommonProject() : null;

                                    // Projects that map to no CommonProjectNode, or that are
                                    // closed, are skipped.
                                    if (selectedCommonProject != null && !selectedCommonProject.IsClosed)
                                    {
                                        yield return selectedCommonProject;
                                    }
                                }
                            }
                        }
                    }
                    else if (selectionItemId == Microsoft.VisualStudio.VSConstants.VSITEMID_ROOT)
                    {
                        // Selection of projects only
                        var singleProjectSelection = this.GetProjectIfOnlyOne();
                        // With no hierarchy and the root item id, the selection is treated as the
                        // solution node, and a project is yielded only when the solution holds
                        // exactly one.
                        if (singleProjectSelection != null)
                        {
                            yield return singleProjectSelection.GetCommonProject();
                        }
                    }
                }
                finally
                {
                    // Only the raw pointers are released here; multiItemSelect is a
                    // runtime-managed wrapper and is not released by hand.
                    if (hierarchyPtr != IntPtr.Zero)
                    {
                        Marshal.Release(hierarchyPtr);
                    }

                    if (selectionContainerPtr != IntPtr.Zero)
                    {
                        Marshal.Release(selectionContainerPtr);
                    }
                }
            }
        }

        private IEnumerable<CommonProjectNode> GetActiveProjects()
        {
            var activeProjects = this.GetActiveProjectsSafe();
            // OfType drops any entry that is not an EnvDTE.Project.
            foreach (var project in activeProjects.OfType<EnvDTE.Project>())
            {
                yield return project.GetCommonProject();
            }
        }

        private EnvDTE.UIHierarchyItem GetFirstSelectedItemSafe()
        {
            // Returns null when nothing is selected or the lookup failed.
            return this.GetSelectedItems().FirstOrDefault();
        }

        private IEnumerable<Microsoft.VisualStudioTools.Project.Automation.OAProjectItem> GetSelectedProjectItems()
        {
            return this.GetSelectedItems().Select(item => item.Object as Microsoft.VisualStudioTools.Project.Automation.OAProjectItem).Where(item => item != null);
        }

        private IEnumerable<EnvDTE.UIHierarchyItem> GetSelectedItems()
        {
            // Empty default, returned when Solution Explorer is unavailable, nothing is selected,
            // or any exception is swallowed below.
            var result = Enumerable.Empty<EnvDTE.UIHierarchyItem>();

            try
            {
                // A SelectedItems value that is not an object array becomes null and leads to the
                // empty result.
                var selectedItems = this.dte.ToolWindows.SolutionExplorer.SelectedItems as object[];

                if (selectedItems != null && selectedItems.Length > 0)
                {
                    // Each element is checked on its own, so an untyped object array still yields
                    // its UIHierarchyItem entries.
                    return selectedItems.OfType<EnvDTE.UIHierarchyItem>().ToArray();
                }
            }
            catch
            {
                // ignored
            }

            return result;
        }

        private IEnumerable<object> GetActiveProjectsSafe()
        {
            try
            {
                var activeProjects = this.dte.ActiveSolutionProjects as object[];

                if (activeProjects == null || activeProjects.Length == 0)
                {
                    // When no project is active, a solution with exactly one project supplies it
                    // instead.
                    var singleProject = this.GetProjectIfOnlyOne();

                    if (singleProject != null)
                    {
                        return new object[] { singleProject };
                    }
                }

                // A null array falls through to here when the solution does not have exactly one
                // project, and is replaced by an empty sequence.
                return activeProjects ?? Enumerable.Empty<object>();
            }
            catch
            {
                // ignored
            }

            // Reached only after an exception was swallowed.
            return Enumerable.Empty<object>();
        }

        private EnvDTE.Project GetProjectIfOnlyOne()
        {
            var solution = this.dte.Solution;
            var projects = solution.Projects;

            // Zero or several projects give null. DTE collections are 1-based, so Item(1) is the
            // sole project.
            if (projects.Count == 1)
            {
                var project = projects.Item(1);

                if (project != null)
                {
                    return project;
                }
            }

            return null;
        }

        private void OnSelectionChanged()
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot null the field out from under the invocation.
            var handler = this.selectionChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// MEF calls this after the imports are set, so SelnoRex and ApplicationService can be read
        /// here. The cast throws if the DTE is not a DTE2.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.dte = (EnvDTE80.DTE2)this.SelnoRex.DTE;
            this.ApplicationService.Startup += this.OnApplicationStartup;
            this.ApplicationService.Exiting += this.OnApplicationExiting;
        }

        private void OnApplicationStartup(object sender, EventArgs e)
        {
            this.monitorSelection = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
            // The listener's Initialize reads owner.monitorSelection, so the monitor must be
            // assigned first.
            this.selectionEventsHelper = new VsSelectionEvents(this);
            this.selectionEventsHelper.Initialize();
        }

        private void OnApplicationExiting(object sender, ApplicationExitingEventArgs e)
        {
            // Both handlers are removed so that later Startup or Exiting events no longer reach
            // this instance.
            this.ApplicationService.Startup -= this.OnApplicationStartup;
            this.ApplicationService.Exiting -= this.OnApplicationExiting;

            // The check covers an exit that happens before startup ever created the listener.
            if (this.selectionEventsHelper != null)
            {
                this.selectionEventsHelper.Dispose();
                this.selectionEventsHelper = null;
            }
        }

        #endregion

        #region VsSelectionEvents Nested Class

        /// <summary>
        /// Registered with the shell's selection monitor, this listener relays selection changes to
        /// the owning service and unregisters itself when disposed.
        /// </summary>
        private class VsSelectionEvents : IVsSelectionEvents, IDisposable
        {
            private SolutionExplorerSelectionService owner;
            /// <summary>
            /// Cookie returned by AdviseSelectionEvents; zero means the listener is not registered.
            /// </summary>
            private uint selectionCookie;

            public VsSelectionEvents(SolutionExplorerSelectionService solutionExplorerSelectionService)
            {
                this.owner = solutionExplorerSelectionService;
            }

            public int OnCmdUIContextChanged(uint dwCmdUICookie, int fActive)
            {
                // Command UI context changes are ignored.
                return Microsoft.VisualStudio.VSConstants.S_OK;
            }

            public int OnElementValueChanged(uint elementid, object varValueOld, object varValueNew)
            {
                // Element value changes are ignored.
                return Microsoft.VisualStudio.VSConstants.S_OK;
            }

            /// <summary>
            /// Only the selection change is forwarded to the owner.
            /// </summary>
            public int OnSelectionChanged(IVsHierarchy pHierOld, uint itemidOld, IVsMultiItemSelect pMISOld, ISelectionContainer pSCOld, IVsHierarchy pHierNew, uint itemidNew, IVsMultiItemSelect pMISNew, ISelectionContainer pSCNew)
            {
                // Every change is forwarded, whatever the old and new selections are.
                this.owner.OnSelectionChanged();

                return Microsoft.VisualStudio.VSConstants.S_OK;
            }

            public void Initialize()
            {
                this.owner.monitorSelection.AdviseSelectionEvents(this, out this.selectionCookie);
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// The owner reference is cleared on every path, so a second Dispose finds it null and
            /// does nothing.
            /// </summary>
            private void Dispose(bool disposing)
            {
                if (this.owner != null)
                {
                    if (disposing)
                    {
                        // Unregistration happens only when a cookie was obtained; resetting it to
                        // zero keeps the cookie from being unadvised twice.
                        if (this.selectionCookie != 0)
                        {
                            this.owner.monitorSelection.UnadviseSelectionEvents(this.selectionCookie);
                            this.selectionCookie = 0;
                            this.owner = null;
                        }
                    }
                    this.owner = null;
                }
            }
        }

        #endregion
    }
}
