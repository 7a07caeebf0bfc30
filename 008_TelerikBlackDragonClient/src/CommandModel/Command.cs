/*
 * Defines the base for named commands: a nested set of string identifiers for the built-in
 * commands, ordering anchors that place commands relative to one another, and virtual metadata
 * properties that default to null, empty or visible, so a subclass overrides only what it shows.
 * Execution goes through Execute, which first raises Executing and lets any subscriber cancel
 * before the base class runs the command. Lookups such as ICommandService.GetCommand take an
 * identifier string, so the string values of Identifiers, not the field names, are what other code
 * matches on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.CommandModel
{
    public abstract class Command : CommandBase, ICommandMetadata
    {
        /// <summary>
        /// String identifiers of the built-in commands. Lookups compare the value, not the field
        /// name, and some differ: CloseActiveView holds "CloseCurrentView", and the fields ending
        /// in Command, such as MoveToNextViewCommand, NavigateBackwardCommand and
        /// ShowManagePackagesDialogCommand, hold values without that suffix.
        /// </summary>
        public static class Identifiers
        {
            public const string AddExistingItem = "AddExistingItem";
            public const string AddFilesFromArchive = "AddFilesFromArchive";
            public const string AddLocalFileReference = "AddLocalFileReference";
            public const string AddNewDirectory = "AddNewDirectory";
            public const string AddNewFile = "AddNewFile";
            public const string AddNewProject = "AddNewProject";
            public const string AddReference = "AddReference";
            public const string AddTestProject = "AddTestProject";
            public const string BackToDashboard = "BackToDashboard";
            public const string BackToWorkspace = "BackToWorkspace";
            public const string BeginRenameDocumentItem = "BeginRenameDocumentItem";
            public const string BuildProject = "BuildProject";
            public const string CloseAllInactiveViews = "CloseAllInactiveViews";
            public const string CloseAllViews = "CloseAllViews";
            public const string CloseActiveView = "CloseCurrentView";
            public const string CopyProjectItems = "CopyProjectItems";
            public const string CreateNewApp = "CreateNewApp";
            public const string CutProjectItems = "CutProjectItems";
            public const string DeleteProject = "DeleteProject";
            public const string DeleteProjectItems = "DeleteProjectItems";
            public const string ManageAllWorkspaces = "ManageAllWorkspaces";
            public const string MoveToNextViewCommand = "MoveToNextView";
            public const string NavigateBackwardCommand = "NavigateBackward";
            public const string NavigateForwardCommand = "NavigateForward";
            public const string MoveToPreviousViewCommand = "MoveToPreviousView";
            public const string OpenSolution = "OpenSolution";
            public const string OpenProjectItem = "OpenProjectItem";
            public const string PasteProjectItems = "PasteProjectItems";
            public const string RedoDocument = "RedoDocument";
            public const string UndoDocument = "UndoDocument";
            public const string RemoveProjects = "RemoveProjects";
            public const string RunProject = "RunProject";
            public const string SetStartUpProject = "SetStartUpProject";
            public const string ShowErrorList = "ShowErrorList";
            public const string ShowExtensions = "ShowExtensions";
            public const string ShowOptionsDialog = "ShowOptionsDialog";
            public const string FindText = "FindText";
            public const string FindTextGlobal = "FindTextGlobal";
            public const string FindNextMatch = "FindNextMatch";
            public const string FindPreviousMatch = "FindPreviousMatch";
            public const string ReplaceText = "ReplaceText";
            public const string ReplaceTextGlobal = "ReplaceTextGlobal";
            public const string GoToLine = "GoToLine";
            public const string ShowSolutionBuildSettingsDialog = "ShowSolutionBuildSettingsDialog";
            public const string SaveAllDocuments = "SaveAllDocuments";
            public const string SaveActiveDocument = "SaveActiveDocument";
            public const string CodeEditorCut = "CodeEditorCut";
            public const string CodeEditorCopy = "CodeEditorCopy";
            public const string CodeEditorPaste = "CodeEditorPaste";
            public const string CodeEditorDeleteLine = "CodeEditorDeleteLine";
            public const string CodeEditorSelectAll = "CodeEditorSelectAll";
            public const string ToggleAllFoldingRegions = "ToggleAllFoldingRegions";
            public const string ToggleCurrentFoldingRegion = "ToggleCurrentFoldingRegion";
            public const string LocateInProjectNavigator = "LocateInProjectNavigator";
            public const string Logout = "Logout";
            public const string CodeCompletion = "CodeCompletion";
            public const string ExpandVisualAid = "ExpandVisualAid";
            public const string ShowQuickFixMenu = "ShowQuickFixMenu";
            public const string ShowManagePackagesDialogCommand = "ShowManagePackagesDialog";
        }

        /// <summary>
        /// Ordering anchors that name the item a command or group should follow or precede. A value
        /// may be a command identifier, a command group identifier such as HeaderMenuAdd or
        /// HeaderMenuSave, or null where the item has no anchor. Changing one value moves every
        /// item that uses it.
        /// </summary>
        public static class OrdererParameters
        {
            public const string OpenSolutionAfterItems = "CreateNewApp";
            public const string CloneRepositoryAfterItems = "OpenSolution";
            public const string BackToDashboardBeforeItems = null;

            public const string HeaderMenuAddAfterItems = "BackToDashboard";
            public const string SaveDocumentsAfterItems = "HeaderMenuAdd";
            public const string BuildProjectAfterItems = "HeaderMenuSave";
            public const string RunProjectAfterItems = "HeaderMenuSave";
            public const string VersionControlAfterItems = "HeaderMenuRun";

            /// <summary>
            /// Names two anchors in a single string, separated by a comma.
            /// </summary>
            public const string PublishAfterItems = "HeaderMenuVersionControl,VersionControlContextMenu";
            public const string DownloadProjectAfterItems = "HeaderMenuVersionControl";

            public const string AddNewFileAfterItems = null;
            public const string AddNewDirectoryAfterItems = "AddNewFile";
            public const string AddExistingItemAfterItems = "AddNewDirectory";
            public const string AddNewProjectAfterItems = "AddExistingItem";
            public const string AddTestProjectAfterItems= "AddExistingItem";

            public const string CloseAllInactiveViewsAfterItems = "CloseCurrentView";
            public const string CloseAllViewsAfterItems = "CloseAllInactiveViews";

            public const string ShowOptionsDialogAfterItems = null;

            /// <summary>
            /// Undo heads the code editor chain, and each entry below names the one before it,
            /// giving the order Undo, Redo, Cut, Copy, Paste, Select All, Delete Line, Save Active,
            /// Save All, the two folding toggles, Locate, Code Completion, Visual Aid, Quick Fix
            /// and Go To Line.
            /// </summary>
            public const string UndoDocumentCommand = null;
            /// <summary>
            /// These entries refer to Identifiers constants rather than literals, so the anchors
            /// stay in step if an identifier value changes.
            /// </summary>
            public const string RedoDocumentAfter = Identifiers.UndoDocument;

            public const string CodeEditorCutAfter = Identifiers.RedoDocument;
            public const string CodeEditorCopyAfter = Identifiers.CodeEditorCut;
            public const string CodeEditorPasteAfter = Identifiers.CodeEditorCopy;
            public const string CodeEditorSelectAllAfter = Identifiers.CodeEditorPaste;
            public const string CodeEditorDeleteLineAfter = Identifiers.CodeEditorSelectAll;
            public const string SaveActiveDocumentAfter = Identifiers.CodeEditorDeleteLine;
            public const string SaveAllDocumentsAfter = Identifiers.SaveActiveDocument;
            public const string ToggleCurrentFoldingRegionAfter = Identifiers.SaveAllDocuments;
            public const string ToggleAllFoldingRegionsAfter = Identifiers.ToggleCurrentFoldingRegion;
            public const string LocateInProjectNavigatorAfter = Identifiers.ToggleAllFoldingRegions;
            public const string CodeCompleteAfter = Identifiers.LocateInProjectNavigator;
            public const string ExpandVisualAidAfter = Identifiers.CodeCompletion;
            public const string ShowQuickFixMenuAfter = Identifiers.ExpandVisualAid;
            public const string GoToLineAfter = Identifiers.ShowQuickFixMenu;
            /// <summary>
            /// Unlike the entries above, this names an item that should come before, pointing at
            /// Select All within the same chain.
            /// </summary>
            public const string CodeEditorContextMenuGroupsBefore = Identifiers.CodeEditorSelectAll;
        }

        /// <summary>
        /// Backing store for KeyBindings; it stays null until the setter runs, for instance from
        /// ImportedCommand's constructor.
        /// </summary>
        private IEnumerable<string> keyBindings;

        /// <summary>
        /// The name under which the command is found; ImportedCommand returns the identifier from
        /// its export metadata.
        /// </summary>
        public abstract string Identifier
        {
            get;
        }

        /// <summary>
        /// Raised before each execution through Execute; a handler that sets Cancel on the shared
        /// arguments stops the run.
        /// </summary>
        public event EventHandler<CancelCommandEventArgs> Executing;
        /// <summary>
        /// Metadata defaults are null text, tooltip, image, target and track category, Visible, no
        /// ordering anchors and no tracking, so a subclass overrides only the values it needs.
        /// </summary>
        public virtual string ImageUri
        {
            get
            {
                return null;
            }
        }
        public virtual string Text
        {
            get
            {
                return null;
            }
        }
        public virtual InteractionItemVisibilityBehavior VisibilityBehavior
        {
            get
            {
                return InteractionItemVisibilityBehavior.Visible;
            }
        }
        public virtual string ToolTip
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// Never returns null: an unset or null-assigned binding list reads as an empty sequence.
        /// </summary>
        public virtual IEnumerable<string> KeyBindings
        {
            get
            {
                return this.keyBindings ?? Enumerable.Empty<string>();
            }
            set
            {
                this.keyBindings = value;
            }
        }
        public virtual string CommandTargetName
        {
            get
            {
                return null;
            }
        }
        public virtual IEnumerable<string> ParentGroups
        {
            get
            {
                return Enumerable.Empty<string>();
            }
        }
        public virtual IEnumerable<string> ItemsAfter
        {
            get
            {
                return Enumerable.Empty<string>();
            }
        }
        public virtual IEnumerable<string> ItemsBefore
        {
            get
            {
                return Enumerable.Empty<string>();
            }
        }
        public virtual bool TrackUsage
        {
            get
            {
                return false;
            }
        }
        public virtual string TrackCategory
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The cancellation check comes first; base.Execute is reached only when RaiseExecuting
        /// returns true, so a cancelled run executes nothing.
        /// </summary>
        public override void Execute(object parameter)
        {
            if (this.RaiseExecuting())
            {
                base.Execute(parameter);
            }
        }

        /// <summary>
        /// Returns true when there are no subscribers. All handlers see one CancelCommandEventArgs,
        /// so a handler that sets Cancel to true cancels the run unless a later handler sets it
        /// back; Cancel is read only after every handler has run.
        /// </summary>
        protected bool RaiseExecuting()
        {
            // The delegate is copied first, so a handler removed between the null check and the
            // call cannot leave a null to invoke.
            var handler = this.Executing;
            if (handler != null)
            {
                var executingEventArgs = new CancelCommandEventArgs(this);
                handler(this, executingEventArgs);
                if (executingEventArgs.Cancel)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
