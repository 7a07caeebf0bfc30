using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using EnvDTE;
using Microsoft.Build.Construction;
using ProjectElement = Microsoft.VisualStudioTools.Project.ProjectElement;
using Microsoft.Build.Execution;
using Microsoft.Build.Utilities;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudioTools;
using Microsoft.VisualStudioTools.Navigation;
using Microsoft.VisualStudioTools.Project;
using Newtonsoft.Json;
using PropertyDescriptor = System.ComponentModel.PropertyDescriptor;
using Telerik.BlackDragon.Client.Analytics;
using Telerik.BlackDragon.Client.Configuration;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.WelmelinProject.CustomNodes;
using Telerik.BlackDragon.Client.WelmelinProject.Helpers;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Build;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Services.SolutionBuildManager;
using Telerik.BlackDragon.Client.TypeScript;
using Telerik.BlackDragon.Client.TypeScript.Settings;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.Projects;
using Telerik.BlackDragon.Common.Settings;
using Telerik.BlackDragon.Common.Tasks;
using Telerik.BlackDragon.Common.Templating;
using Telerik.SelnoRex.DebugTarget;
using Task = System.Threading.Tasks.Task;
using VsMenus = Microsoft.VisualStudioTools.Project.VsMenus;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    /// <summary>
    /// Represents an Iceniuim project based on the Visual Studio MPF's ProjectNode class.
    /// </summary>
    public abstract class WelmelinProjectNode : CommonProjectNode, IWelmelinProject, IIdentityProvider<string>, IMetadataObject, IProjectFilesContainer, IFileSystemObject, IVsFilterAddProjectItemDlg2, IVsFilterAddProjectItemDlg
    {
        #region Fields

        /// <summary>
        /// Name of the JSON file in the working directory that holds the serialized
        /// RemoteProjectInfo. GetRemoteInfo reads it, SaveRemoteInfo writes it, and RemoveCloudLink
        /// deletes it.
        /// </summary>
        private const string RemoteProjectFileName = ".abremote";
        /// <summary>
        /// MigrateBuildProperty renames an incoming "Platform" key to this global property name, so
        /// a caller's Platform value reaches the build under this name instead.
        /// </summary>
        private const string DevicePlatformsTaskPropertyName = "DevicePlatforms";
        /// <summary>
        /// These four names are boolean global properties. BuildWithTempGlobalProperty sets exactly
        /// one of them to "True" for a single build, and that choice selects the operation: Build,
        /// SyncWithCloud, RemoveProjectDataFromCloud or CompileTypeScriptAsync.
        /// </summary>
        private const string CloudBuildName = "CloudBuild";
        private const string CloudSyncName = "CloudSync";
        private const string DeleteDataFromCloudName = "RemoveDataFromCloud";
        private const string CompileIfTypeScript = "CompileIfTypeScript";

        /// <summary>
        /// Cache for the link info. Null means it is not loaded yet, so the RemoteProjectInfo
        /// getter reads the file again on its next access.
        /// </summary>
        private RemoteProjectInfo remoteProjectInfo;
        private bool isSynchronized;

        #endregion

        #region IWelmelinProject Members

        public event EventHandler LinkedStateChanged;

        public event EventHandler IsSynchronizedChanged;

        /// <summary>
        /// The setter acts only on a real change. When the value becomes false, RemoteRelativePath
        /// is cleared first and IsSynchronizedChanged is raised afterwards. Assigning the current
        /// value again raises nothing.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return isSynchronized;
            }

            set
            {
                if (isSynchronized != value)
                {
                    this.isSynchronized = value;
                    // Runs before the event is raised, so handlers of IsSynchronizedChanged
                    // already see RemoteRelativePath cleared when the value turned false.
                    this.OnIsSynchronizedChanged();
                    EventHelper.RaiseEvent(this, IsSynchronizedChanged);
                }
            }
        }

        public string RemoteRelativePath { get; set; }

        public string RemoteProjectName { get; set; }

        public bool IsSynchronizing { get; set; }

        /// <summary>
        /// The getter never returns null. On first read, or after null was assigned, it loads from
        /// disk through GetRemoteInfo, which falls back to a new empty instance.
        /// </summary>
        public RemoteProjectInfo RemoteProjectInfo
        {
            get
            {
                if (this.remoteProjectInfo == null)
                {
                    this.remoteProjectInfo = this.GetRemoteInfo();
                }

                return this.remoteProjectInfo;
            }

            set
            {
                this.remoteProjectInfo = value;
            }
        }

        /// <summary>
        /// Hook for subclasses; the base implementation does nothing.
        /// </summary>
        public virtual void UpdateAdditionalFiles()
        {
        }

        /// <summary>
        /// A link is applied only while no AppId is stored. Calling again with the same appId does
        /// nothing, and a different appId throws. For example, with "a" stored, passing "a" is a
        /// no-op and passing "b" throws ArgumentException. On the first link, both
        /// RemoteRelativePath and RemoteProjectName receive the same value. The info is written to
        /// disk before IsSynchronized changes.
        /// </summary>
        public void LinkWithCloudApp(string appId, string remoteRelativePath)
        {
            if (string.IsNullOrEmpty(this.RemoteProjectInfo.AppId))
            {
                this.RemoteProjectInfo.AppId = appId;
                this.RemoteRelativePath = remoteRelativePath;
                this.RemoteProjectName = remoteRelativePath;
                this.SaveRemoteInfo();
                // This raises IsSynchronizedChanged before LinkedStateChanged is raised below. The
                // icon redraw is needed because GetProjectIconOffset switches to the linked image
                // once an AppId exists.
                this.IsSynchronized = true;
                this.RefreshIcon();
                EventHelper.RaiseEvent(this, LinkedStateChanged);
            }
            else if (this.RemoteProjectInfo.AppId != appId)
            {
                throw new ArgumentException("Cannot connect with the cloud. The selected cloud app is already connected to another Visual Studio project.");
            }
        }

        /// <summary>
        /// Deletes the link file first, then nulls the cache. The next RemoteProjectInfo read
        /// therefore finds no file, yields an empty info, and IsLinkedWithCloud turns false.
        /// </summary>
        public void RemoveCloudLink()
        {
            string projectLocation = this.GetWorkingDirectory();
            string remoteProjectFile = GetRemoteInfoFilePath(projectLocation);
            FileSystemHelper.Delete(remoteProjectFile);
            this.RemoteProjectInfo = null;
            // When the node was synchronized, this also clears RemoteRelativePath through
            // OnIsSynchronizedChanged. RemoteProjectName is left as it was.
            this.IsSynchronized = false;
            this.RefreshIcon();
            EventHelper.RaiseEvent(this, LinkedStateChanged);
        }

        /// <summary>
        /// A project counts as linked when its AppId is non-empty. Reading RemoteProjectInfo here
        /// may trigger the first file load.
        /// </summary>
        public bool IsLinkedWithCloud()
        {
            return !string.IsNullOrEmpty(this.RemoteProjectInfo.AppId);
        }

        /// <summary>
        /// Returns an empty info when the file is absent, or when its JSON deserializes to null
        /// (for example, the literal null). Malformed JSON throws from JsonConvert, and that
        /// exception reaches whoever read RemoteProjectInfo.
        /// </summary>
        private RemoteProjectInfo GetRemoteInfo()
        {
            string projectLocation = this.GetWorkingDirectory();
            string remoteProjectFile = GetRemoteInfoFilePath(projectLocation);

            if (FileSystemHelper.FileExists(remoteProjectFile))
            {
                string json = FileSystemHelper.ReadFileAsText(remoteProjectFile);
                return JsonConvert.DeserializeObject<RemoteProjectInfo>(json) ?? new RemoteProjectInfo();
            }

            return new RemoteProjectInfo();
        }

        private static string GetRemoteInfoFilePath(string projectLocation)
        {
            return Path.Combine(projectLocation, RemoteProjectFileName);
        }

        /// <summary>
        /// Writes the current RemoteProjectInfo as indented JSON to the same path that
        /// GetRemoteInfo reads, creating the file first if needed.
        /// </summary>
        private void SaveRemoteInfo()
        {
            var projectLocation = this.GetWorkingDirectory();
            var remoteProjectFile = GetRemoteInfoFilePath(projectLocation);
            var json = JsonConvert.SerializeObject(this.RemoteProjectInfo, Newtonsoft.Json.Formatting.Indented);
            FileSystemHelper.EnsureFileExists(remoteProjectFile);
            FileSystemHelper.WriteAllText(remoteProjectFile, json);
        }

        /// <summary>
        /// Only the transition to false matters. Becoming synchronized keeps whatever
        /// RemoteRelativePath was assigned before.
        /// </summary>
        private void OnIsSynchronizedChanged()
        {
            if (!this.IsSynchronized)
            {
                this.RemoteRelativePath = string.Empty;
            }
        }

        /// <summary>
        /// Constructing the context suppresses file-change notifications right away. The caller
        /// must dispose it, typically with a using block, to restore notifications and raise the
        /// deferred item changes.
        /// </summary>
        public IBulkEditContext GetBulkEditContext()
        {
            return new BulkEditContext(this);
        }

        #endregion

        /// <summary>
        /// Migrating is raised before a core migration or activation runs. Migrated carries the
        /// result afterwards. MigrationFailed is raised when the migration task faulted.
        /// </summary>
        public event EventHandler Migrating;

        public event EventHandler<EventArgs<MigrationResult>> Migrated;

        public event EventHandler MigrationFailed;

        #region BulkEditContext

        /// <summary>
        /// Batches edits. Notifications stay suppressed from construction until Dispose.
        /// RegisterFileChange collects paths in a case-insensitive set, so "A.js" and "a.js" count
        /// once. Dispose restores notifications and then raises ItemChanged for each collected path
        /// that maps to a node in the hierarchy. Paths without a node are skipped.
        /// </summary>
        private class BulkEditContext : IBulkEditContext
        {
            private readonly WelmelinProjectNode projectNode;
            private readonly ICollection<string> changedFiles;

            public BulkEditContext(WelmelinProjectNode projectNode)
            {
                this.projectNode = projectNode;
                this.projectNode.SuppressFileChangeNotifications();
                this.changedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }

            public void RegisterFileChange(string filePath)
            {
                this.changedFiles.Add(filePath);
            }

            public void Dispose()
            {
                this.projectNode.RestoreFileChangeNotifications();
                this.changedFiles.ForEach(this.NotifyFileChanged);
            }

            private void NotifyFileChanged(string filePath)
            {
                var node = this.projectNode.FindPhysicalNodeByFullPath(filePath);
                if (node != null)
                {
                    this.projectNode.RaiseItemChanged(node);
                }
            }
        }

        #endregion
        
        #region Fields

        /// <summary>
        /// Status returned for excluded commands. It reports the command as supported but
        /// invisible, so the menu item is hidden rather than handled elsewhere.
        /// </summary>
        private static readonly Microsoft.VisualStudioTools.Project.QueryStatusResult disabledStatusResult = QueryStatusResult.SUPPORTED | QueryStatusResult.INVISIBLE;
        private static readonly Guid codeMetricsGuid = new Guid("79989DD6-4C13-4D10-9872-73538668D037");
        private static readonly Guid nugetGuid = new Guid("25FD982B-8CAE-4CBD-A440-E03FFCCDE106");

        /// <summary>
        /// Command groups hidden entirely, whatever the command id.
        /// QueryStatusCommandFromOleCommandTarget checks them before any per-id list.
        /// </summary>
        private static readonly Guid[] cmdGroupExclude = new[]
        {
            codeMetricsGuid, // code metrics
            nugetGuid, // nuget - project menu
        };

        /// <summary>
        /// Command ids hidden only when the command group is the standard 97 set.
        /// </summary>
        private static readonly uint[] cmd97Exclude = new[]
        {
            246u,
            657u,
            958u,
        };

        /// <summary>
        /// Command ids hidden only when the command group is the standard 2K set.
        /// </summary>
        private static readonly uint[] cmd2kExclude = new[]
        {
            2005u,
            2006u,
            1113u,
            1125u,
            356u,
            357u,
        };

        /// <summary>
        /// Built once, on first access, and shared by every project node. The constructor passes
        /// its Value to the base class, so constructing the first project loads all the bitmaps.
        /// </summary>
        private static readonly Lazy<System.Windows.Forms.ImageList> imageList = new Lazy<System.Windows.Forms.ImageList>(GetImageList);
        /// <summary>
        /// Keys use the default case-sensitive comparer, so IsSpecialFile treats "app.js" as
        /// special but "app.JS" as not special.
        /// </summary>
        private static readonly Dictionary<string, WelmelinImageName> specialFileExtensionToImageName = GetSpecialFileExtensionToImageNameDictionary();
        /// <summary>
        /// Property page returned by GetConfigurationDependentPropertyPages only when TypeScript is
        /// both supported and enabled.
        /// </summary>
        private static readonly Guid typeScriptPropertyPageGuid = Guid.Parse("d4683cae-88c4-4b85-863d-ac8014f3ba36");
        /// <summary>
        /// Virtual nodes keyed by full path, case-insensitively. GetActualParent adds entries,
        /// OnRemoveVirtualNode removes them, and FindVirtualNodeByFullPath looks them up.
        /// </summary>
        protected readonly Dictionary<string, HierarchyNode> virtualNodes = new Dictionary<string, HierarchyNode>(StringComparer.OrdinalIgnoreCase);
        private readonly IProjectNamingHelper projectNamingHelper = new ProjectNamingHelper();
        /// <summary>
        /// Sorted by ascending Priority in the constructor. The order matters because
        /// GetVirtualParentsCore passes each provider the name returned by the previous one.
        /// </summary>
        private readonly List<IVirtualNodeProvider> virtualNodeProviders;
        private readonly SelnoRex selnoRex;
        private readonly IMessageDisplayService messageDisplayService;
        /// <summary>
        /// Display names of every BuildAction value, compared case-insensitively.
        /// IsItemTypeFileType accepts these as file item types in addition to the base types.
        /// </summary>
        private readonly HashSet<string> allowedItemTypes;
        private readonly IFileNameValidator fileNameValidator;
        /// <summary>
        /// Set by Reload to the project home directory; it stays null until the first Reload.
        /// </summary>
        private FileSystemReference fileSystemReference;
        /// <summary>
        /// Lazy so the metadata object is built on first use, after the JSON project file may have
        /// been loaded.
        /// </summary>
        private Lazy<IProjectMetadata> metadata;
        /// <summary>
        /// Null when no JSON project file was found. HasJsonProjectFile tests this field, and every
        /// JSON save, watch and checkout path is guarded by it.
        /// </summary>
        private IJsonProjectFile jsonProjectFile;
        /// <summary>
        /// Set by InitializeProjectProperties and reset in OnSetBuildProject. Template arguments
        /// are therefore written only during the build-project setup that follows template
        /// initialization.
        /// </summary>
        private bool isLoadingFromTemplate;
        /// <summary>
        /// True while the reload prompt is open, so further change events for the JSON files do not
        /// open a second prompt.
        /// </summary>
        private bool isModifiedDialogShown;
        private readonly ISourceControlService sourceControlService;
        private readonly IJsonProjectFileFactory jsonProjectFileFactory;
        private readonly IDebugLauncherSelectionService debugLauncherSelectionService;
        private IFileSystemHelper fileSystemHelper;
        private IFileSystemService fileSystemService;
        private readonly ILogger logger;
        private readonly ISolutionBuildManagerService solutionBuildManagerService;
        private readonly IUserSettingsService userSettingsService;
        /// <summary>
        /// Lazily computed path of node_modules under ProjectFolder; see NodeModulesFolder.
        /// </summary>
        private string nodeModulesFolder;

        #endregion

        #region abstract members
        /// <summary>
        /// This method need to return the minimum supported framework version
        /// </summary>
        public abstract System.Version GetMinimumSupportedVersion();

        /// <summary>
        /// This method need to return the available framework versions
        /// </summary>
        public abstract IEnumerable<FrameworkVersion> GetSupportedVersions();

        /// <summary>
        /// Tries to migrate the current project to the target version.
        /// </summary>
        protected abstract Task<MigrationResult> MigrateFrameworkCore(Version targetVersion);

        /// <summary>
        /// This method need to return the available SDK version for the input devicePlatform.
        /// </summary>
        public abstract IEnumerable<SdkVersion> GetPlatformSdkVersions(DevicePlatform targetPlatform);

        /// <summary>
        /// Gets all supported platform sdks for the current version.
        /// </summary>
        public abstract IEnumerable<DevicePlatform> GetSupportedPlatforms(Version targetVersion);

        /// <summary>
        /// Gets all platform sdks that are activated in the project.
        /// </summary>
        public abstract IEnumerable<DevicePlatform> GetActivatedPlatforms();

        /// <summary>
        /// Activates a platform in the project.
        /// </summary>
        protected abstract MigrationResult ActivatePlatformCore(DevicePlatform devicePlatform);

        /// <summary>
        /// Image offset used for the project node when it is not linked with the cloud. A linked
        /// project uses a fixed offset instead.
        /// </summary>
        protected abstract WelmelinImageName ProjectIcon { get; }
        #endregion
        
        public void AddFileToProject(FileSystemReference fileReference)
        {
            this.AddItem(fileReference.Path);
        }

        /// <summary>
        /// Checks the file out first. If the file is open in an editor, the contents are text and
        /// the editor text is replaced successfully, the document is saved so editor and disk
        /// agree. Otherwise the contents go to disk through fileSystemService. That covers files
        /// not in the hierarchy, files not open, binary contents and a failed replace.
        /// </summary>
        public async Task WriteFileAsync(FileSystemReference fileReference, IFileContents contents)
        {
            this.sourceControlService.BulkCheckoutSafe(fileReference.Path);

            CommonFileNode fileNode = this.GetFileNode(fileReference);
            if (fileNode != null && fileNode.IsOpenedInEditor() && contents.IsTextFile() &&
                fileNode.ReplaceContentInTextEditor(contents.AsString()))
            {
                ErrorHandler.Succeeded(fileNode.Save(VSSAVEFLAGS.VSSAVE_SaveCopyAs));
            }
            else
            {
                await this.fileSystemService.SaveContentsAsync(fileReference, contents);
            }
        }

        /// <summary>
        /// Prefers the editor buffer, so unsaved edits in an open document are returned. When the
        /// editor yields null, the read falls back to the file on disk.
        /// </summary>
        public async Task<IFileContents> ReadFileAsync(FileSystemReference fileReference)
        {
            CommonFileNode fileNode = this.GetFileNode(fileReference);
            if (fileNode != null && fileNode.IsOpenedInEditor())
            {
                string content = fileNode.GetContentFromTextEditor();
                if (content != null)
                {
                    IFileContents fileContents = new MemoryFileContents(content);
                    return fileContents;
                }
            }

            return await this.fileSystemService.GetContentsAsync(fileReference);
        }

        /// <summary>
        /// Null when no node matches the path or when the matching node is not a CommonFileNode,
        /// such as a folder.
        /// </summary>
        private CommonFileNode GetFileNode(FileSystemReference reference)
        {
            return this.FindPhysicalNodeByFullPath(reference.Path) as CommonFileNode;
        }

        /// <summary>
        /// Returns app resources folder in current project.
        /// </summary>
        public FileSystemReference GetAppResourcesFolder()
        {
            // Takes the first AppResourcesFolderNode among all nodes. When none exists,
            // FirstOrDefault yields the default FileSystemReference value.
            return this.AllNodes.
                OfType<AppResourcesFolderNode>().
                Select(childNode => FileSystemReference.CreateDirectory(childNode.Url)).
                FirstOrDefault();
        }

        /// <summary>
        /// Matches when the element's directory is App_Resources directly under ProjectFolder.
        /// CreateFolderNode calls this to decide whether to build an AppResourcesFolderNode.
        /// Subclasses may override it.
        /// </summary>
        protected virtual bool IsAppResourcesElement(ProjectElement projectElement)
        {
            string fullPathForElement = projectElement.GetFullPathForElement();
            string appResourcesPath = CommonUtils.GetAbsoluteDirectoryPath(this.ProjectFolder, "App_Resources");
            return CommonUtils.IsSameDirectory(fullPathForElement, appResourcesPath);
        }

        /// <summary>
        /// Returns the warning messages for the target version.
        /// </summary>
        public IEnumerable<string> GetWarnings(Version targetVersion)
        {
            // A different target version yields migration warnings. The current version yields
            // GetWarningsForCurrentVersion, which is empty by default.
            Version frameworkVersion = this.Metadata.GetFrameworkVersion();
            if (frameworkVersion != targetVersion)
            {
                return this.GetMigrationWarningsCore(targetVersion);
            }
            else
            {
                return this.GetWarningsForCurrentVersion(targetVersion);
            }
        }

        protected virtual IEnumerable<string> GetWarningsForCurrentVersion(Version currentVersion)
        {
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// An iterator, so nothing runs until it is enumerated. A target below the minimum adds a
        /// deprecation warning. Activated platforms missing from the target's supported set add one
        /// more warning. For example, activated {A, B, C} and supported {A} give "B, C" with the
        /// plural format, while a single leftover platform uses the singular format.
        /// </summary>
        protected virtual IEnumerable<string> GetMigrationWarningsCore(Version targetVersion)
        {
            var framework = this.Metadata.GetFramework();
            var currentMinimumVersion = this.GetMinimumSupportedVersion();
            if (targetVersion < currentMinimumVersion)
            {
                yield return string.Format(WarningMessages.DeprecatedVersion, framework, targetVersion);
            }
            
            var supportedPlatforms = this.GetSupportedPlatforms(targetVersion);
            var activatedPlatforms = this.GetActivatedPlatforms();
            // Except is deferred and removes duplicates. Any, Join and Count each enumerate it
            // again, and each time it calls back into the two platform sequences.
            var unSupportedPlatforms = activatedPlatforms.Except(supportedPlatforms);
            if (unSupportedPlatforms.Any())
            {
                string unsupportedPlatformsString = string.Join(", ", unSupportedPlatforms);
                if (unSupportedPlatforms.Count() > 1)
                {
                    yield return string.Format(WarningMessages.UnsupportedPlural, framework, targetVersion, unsupportedPlatformsString);
                }
                else
                {
                    yield return string.Format(WarningMessages.UnsupportedSingle, framework, targetVersion, unsupportedPlatformsString);
                }
            }
        }

        /// <summary>
        /// Returns without raising any event when the project is already at the target version.
        /// Metadata notifications are suspended for the whole migration and resumed in finally,
        /// even on failure. Exceptions are logged and rethrown to the caller.
        /// </summary>
        public async Task MigrateFrameworkAsync(Version targetVersion)
        {
            var currentVersion = this.Metadata.GetFrameworkVersion();
            if (currentVersion == targetVersion)
            {
                return;
            }

            this.Metadata.SuspendNotifications();
            try
            {
                this.RaiseMigrating();
                Task<MigrationResult> migrationTask = this.MigrateFrameworkCore(targetVersion);
                // ProcessMigrationResult receives the finished core task. On a fault it raises
                // MigrationFailed, and reading Result then throws. The continuation therefore
                // fails too, the catch logs the exception, and RaiseMigrated is skipped.
                MigrationResult migrationResult = await migrationTask.ContinueOnDefaultSchedulerWith(this.ProcessMigrationResult);
                this.RaiseMigrated(migrationResult);
            }
            catch (Exception e)
            {
                this.logger.LogException(e);
                throw;
            }
            finally
            {
                this.Metadata.ResumeNotifications();
            }
        }

        /// <summary>
        /// A faulted task raises MigrationFailed before Result rethrows its exception. A canceled
        /// task is not IsFaulted, so no MigrationFailed is raised, but Result still throws.
        /// </summary>
        private MigrationResult ProcessMigrationResult(Task<MigrationResult> migrationTask)
        {
            if (migrationTask.IsFaulted)
            {
                this.RaiseMigrationFailed();
            }

            return migrationTask.Result;
        }

        /// <summary>
        /// Runs synchronously and wraps the outcome as a task. An exception from
        /// ActivatePlatformCore is logged and returned as a faulted task instead of being thrown,
        /// so callers see it only when they await. Unlike migration, there is no early return for
        /// an already active platform.
        /// </summary>
        public Task ActivatePlatformAsync(DevicePlatform devicePlatform)
        {
            this.Metadata.SuspendNotifications();
            try
            {
                this.RaiseMigrating();
                var migrationResult = this.ActivatePlatformCore(devicePlatform);
                this.RaiseMigrated(migrationResult);
            }
            catch (Exception ex)
            {
                this.logger.LogException(ex);
                return TaskHelpers.FromError(ex);
            }
            finally
            {
                this.Metadata.ResumeNotifications();
            }

            return TaskHelpers.Completed();
        }

        /// <summary>
        /// Records an Update entry for the property, passing its current metadata value and null.
        /// </summary>
        protected void AddMigrationPropertyUpdate(MigrationResult result, string propertyName)
        {
            result.AddMigratedProperty(MigrationType.Update, propertyName, this.Metadata.GetProperty(propertyName), null);
        }

        /// <summary>
        /// Copying the handler into a local avoids a null call if the last subscriber leaves
        /// between the check and the call. The other Raise methods follow the same pattern.
        /// </summary>
        private void RaiseMigrating()
        {
            var handler = this.Migrating;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseMigrated(MigrationResult migrationResult)
        {
            var handler = this.Migrated;
            if (handler != null)
            {
                var eventArgs = new EventArgs<MigrationResult>(migrationResult);
                handler(this, eventArgs);
            }
        }

        protected void RaiseMigrationFailed()
        {
            var handler = this.MigrationFailed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// This is needed in order to remove NuGet, "Code Metric" and other aditional functionalities from MS Projects.
        /// </summary>
        protected override QueryStatusResult QueryStatusCommandFromOleCommandTarget(Guid cmdGroup, uint cmd, out bool handled)
        {
            // Checks run in this order: excluded groups, then the 2K ids, then the 97 ids, then
            // the base class. For example, a command in the nuget group is hidden whatever its id.
            // Id 2005 in the 97 set is not hidden, because it is listed only for the 2K set.
            if (cmdGroupExclude.Contains(cmdGroup))
            {
                handled = true;
                return disabledStatusResult;
            }

            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                if (cmd2kExclude.Contains(cmd))
                {
                    handled = true;
                    return disabledStatusResult;
                }
            }
            else if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                if (cmd97Exclude.Contains(cmd))
                {
                    handled = true;
                    return disabledStatusResult;
                }
            }

            return base.QueryStatusCommandFromOleCommandTarget(cmdGroup, cmd, out handled);
        }

        /// <summary>
        /// When synchronized, ApplicationId and RemoteProjectName are written into the caller's
        /// dictionary, which keeps those keys after the call. Every entry becomes a global
        /// property, with "Platform" renamed, and all of them are cleared in finally even if the
        /// build fails. The configuration comes from a "ProjectConfiguration" entry, or otherwise
        /// from the active configuration.
        /// </summary>
        public async Task<BuildSummary> Build(IDictionary<string, string> buildConfigurationProperties)
        {
            if (this.IsSynchronized)
            {
                buildConfigurationProperties["ApplicationId"] = this.RemoteProjectInfo.AppId;
                buildConfigurationProperties["RemoteProjectName"] = this.RemoteProjectName;
            }

            this.SetGlobalProperties(buildConfigurationProperties);
            try
            {
                return await this.BuildWithTempGlobalProperty(CloudBuildName, this.GetConfiguration(buildConfigurationProperties));
            }
            finally
            {
                // Clearing assigns empty strings to the same renamed keys rather than removing the
                // properties.
                this.ClearGlobalProperties(buildConfigurationProperties);
            }
        }

        /// <summary>
        /// A null or empty configuration falls back to the canonical name of the active project
        /// configuration.
        /// </summary>
        public async Task<BuildSummary> SyncWithCloud(string buildConfiguration = null)
        {
            if (string.IsNullOrEmpty(buildConfiguration))
            {
                buildConfiguration = this.GetProjectConfiguration();
            }

            return await this.BuildWithTempGlobalProperty(CloudSyncName, buildConfiguration);
        }

        /// <summary>
        /// Runs the remove-data build for the active configuration and discards its summary.
        /// </summary>
        public async Task RemoveProjectDataFromCloud()
        {
            await this.BuildWithTempGlobalProperty(DeleteDataFromCloudName, this.GetProjectConfiguration());
        }

        public Task<BuildSummary> CompileTypeScriptAsync()
        {
            return this.BuildWithTempGlobalProperty(CompileIfTypeScript, this.GetProjectConfiguration());
        }

        /// <summary>
        /// Reads the TypeScript user setting and sets ShouldCompileTypeScript to "True" or "False".
        /// It also sets ProjectConfiguration and the given operation flag to "True", then builds.
        /// The finally block empties ProjectConfiguration and the flag even if the settings read or
        /// the build throws. ShouldCompileTypeScript is not reset and keeps its value until the
        /// next call overwrites it.
        /// </summary>
        private async Task<BuildSummary> BuildWithTempGlobalProperty(string propertyName, string configuration)
        {
            try
            {
                var typeScriptSettings = await this.userSettingsService.GetSetting<TypeScriptSettings>();
                this.BuildProject.SetGlobalProperty("ShouldCompileTypeScript", Convert.ToString(typeScriptSettings.ShouldCompileTypeScript));
                this.BuildProject.SetGlobalProperty("ProjectConfiguration", configuration);
                this.BuildProject.SetGlobalProperty(propertyName, Boolean.TrueString);
                return await this.Build(configuration);
            }
            finally
            {
                this.BuildProject.SetGlobalProperty("ProjectConfiguration", string.Empty);
                this.BuildProject.SetGlobalProperty(propertyName, string.Empty);
            }
        }

        private string GetProjectConfiguration()
        {
            // Asks the solution build manager for this project's active configuration and uses its
            // canonical name as the configuration key for builds.
            IProjectConfiguration projectConfiguration = this.solutionBuildManagerService.GetActiveProjectConfiguration(this);
            return projectConfiguration.CanonicalName;
        }

        /// <summary>
        /// Starts the build, waits for the resulting ProjectInstance, and converts its output items
        /// into a BuildSummary.
        /// </summary>
        private async Task<BuildSummary> Build(string configuration)
        {
            var instance = await this.BuildCore(configuration);
            return CreateBuildSummary(instance);
        }

        private string GetConfiguration(IDictionary<string, string> configurationProperties)
        {
            // The fallback argument is evaluated before the call, so the active configuration is
            // queried even when the dictionary already has a "ProjectConfiguration" entry.
            return configurationProperties.GetValueOrDefault("ProjectConfiguration", this.GetProjectConfiguration());
        }

        private static BuildSummary CreateBuildSummary(ProjectInstance projectAfterBuild)
        {
            // The token is the Include of the first LiveSyncToken output item, or an empty string
            // when the build produced none.
            string liveSyncToken = GetBuildOutputParameter(projectAfterBuild, "LiveSyncToken");
            IDictionary<DevicePlatform, IDictionary<string, string>> dataItems = GetOutputItems(projectAfterBuild, "BuildResultByPlatform");

            return CreateBuildSummaryCore(dataItems, liveSyncToken);
        }

        private static BuildSummary CreateBuildSummaryCore(IDictionary<DevicePlatform, IDictionary<string, string>> dataItems, string liveSyncToken)
        {
            // Status is always Success here. Each BuildResultByPlatform item must carry Format,
            // RemotePackagePath and LocalOutputPath metadata, or the indexer throws
            // KeyNotFoundException. With no items, the summary holds an empty per-platform
            // dictionary.
            var buildSummary = new BuildSummary
            {
                Status = TargetResultStatus.Success,
                LiveSyncToken = liveSyncToken,
                BuildResultByPlatform = new Dictionary<DevicePlatform, PackageBuildResult>()
            };

            foreach (var dataItem in dataItems)
            {
                var platform = dataItem.Key;
                var properties = dataItem.Value;
                var buildResult = new PackageBuildResult
                {
                    Format = properties["Format"],
                    PackagePath = properties["RemotePackagePath"],
                    LocalPackageContents = new LocalFileContents(properties["LocalOutputPath"])
                };

                buildSummary.BuildResultByPlatform.Add(platform, buildResult);
            }

            return buildSummary;
        }

        private void SetGlobalProperties(IDictionary<string, string> configurationProperties)
        {
            // Set and clear both pass keys through MigrateBuildProperty, so ClearGlobalProperties
            // empties exactly the names set here.
            foreach (var property in configurationProperties)
            {
                this.BuildProject.SetGlobalProperty(MigrateBuildProperty(property.Key), property.Value);
            }
        }

        private void ClearGlobalProperties(IDictionary<string, string> configurationProperties)
        {
            foreach (var property in configurationProperties)
            {
                this.BuildProject.SetGlobalProperty(MigrateBuildProperty(property.Key), string.Empty);
            }
        }

        private static string MigrateBuildProperty(string propertyName)
        {
            // The comparison is exact and case-sensitive. "Platform" becomes "DevicePlatforms",
            // while "platform" or any other key passes through unchanged.
            if (propertyName == "Platform")
            {
                return DevicePlatformsTaskPropertyName;
            }

            return propertyName;
        }

        private async Task<ProjectInstance> BuildCore(string configurationName)
        {
            // The cast assumes the configuration provider returns ProjectConfig; any other type
            // throws InvalidCastException. The build starts with zero options on the Build output
            // pane, and GetBuildResult then supplies the finished ProjectInstance.
            var projectConfiguration = (ProjectConfig)this.ConfigProvider.GetProjectConfiguration(configurationName);
            IVsBuildableProjectCfg buildableConfig;
            projectConfiguration.get_BuildableProjectCfg(out buildableConfig);
            uint options = 0u;
            buildableConfig.StartBuild(GetDefaultBuildOutputPane(), options);
            var result = await this.GetBuildResult();
            return result;
        }

        private static IVsOutputWindowPane GetDefaultBuildOutputPane()
        {
            // Creates or reuses the Build output pane by its well-known GUID. The pane is
            // initially visible (1) and not cleared with the solution (0). Activating it brings
            // build output into view.
            Guid pane = VSConstants.OutputWindowPaneGuid.BuildOutputPane_guid;
            IVsOutputWindow outputWindow = (IVsOutputWindow)Package.GetGlobalService(typeof(SVsOutputWindow));
            outputWindow.CreatePane(ref pane, "Build", 1, 0);
            IVsOutputWindowPane outputPane;
            outputWindow.GetPane(ref pane, out outputPane);
            outputPane.Activate();
            return outputPane;
        }

        private static string GetBuildOutputParameter(ProjectInstance instance, string itemTypeName)
        {
            // Only the first item of the type is used, and its EvaluatedInclude is the value. No
            // items gives an empty string.
            var firstItem = GetItems(instance, itemTypeName).FirstOrDefault();
            if (firstItem == null)
            {
                return string.Empty;
            }

            return firstItem.EvaluatedInclude;
        }

        private static IDictionary<DevicePlatform, IDictionary<string, string>> GetOutputItems(ProjectInstance instance, string itemTypeName)
        {
            var items = GetItems(instance, itemTypeName);
            // Keys come from parsing each item's Include as a DevicePlatform. An unparsable
            // Include throws FormatException, and two items that parse to the same platform make
            // ToDictionary throw ArgumentException.
            var dictionary = items.ToDictionary(GetPlatform, GetPropertiesForPlatform);
            return dictionary;
        }

        private static DevicePlatform GetPlatform(ProjectItemInstance itemInstance)
        {
            string include = itemInstance.EvaluatedInclude;
            DevicePlatform platfrom;
            // This Enum.TryParse overload is case-sensitive and also accepts numeric strings, so
            // "1" parses even when no member has that value.
            if (Enum.TryParse(include, out platfrom))
            {
                return platfrom;
            }

            throw new FormatException(string.Format("Cannot parse {0} to DevicePlatforms.", itemInstance.EvaluatedInclude));
        }

        private static IDictionary<string, string> GetPropertiesForPlatform(ProjectItemInstance itemInstance)
        {
            var metadata = itemInstance.Metadata;
            // Maps each metadata name on the item to its evaluated value; CreateBuildSummaryCore
            // then reads the fixed keys from this map.
            return metadata.ToDictionary(c => c.Name, c => c.EvaluatedValue);
        }

        private static ICollection<ProjectItemInstance> GetItems(ProjectInstance instance, string itemTypeName)
        {
            return instance.GetItems(itemTypeName);
        }

        #region IWelmelinProject
        /// <summary>
        /// Initialized is raised at the end of every Reload. Disposing is raised only for managed
        /// disposal, before the base class tears down.
        /// </summary>
        public event EventHandler Initialized;

        public event EventHandler Disposing;

        public event EventHandler<MetadataPropertyChangedEventArgs> MetadataPropertyChanged;

        /// <summary>
        /// Null until the first Reload sets it to the project home directory.
        /// </summary>
        public FileSystemReference FileSystemReference
        {
            get
            {
                return this.fileSystemReference;
            }
        }
        
        protected IJsonProjectFile JsonProjectFile
        {
            get
            {
                return this.jsonProjectFile;
            }
        }

        protected bool HasJsonProjectFile
        {
            get
            {
                return this.jsonProjectFile != null;
            }
        }

        protected IFileSystemHelper FileSystemHelper
        {
            get
            {
                return this.fileSystemHelper;
            }
        }

        protected override int ImageIndex
        {
            get
            {
                // GetProjectIconOffset selects the image within the combined list built by
                // GetImageList. A linked project swaps its icon without any change to ProjectIcon.
                return ImageOffset + this.GetProjectIconOffset();
            }
        }
        #endregion

        #region ctor

        /// <summary>
        /// Metadata is only wrapped in a Lazy here, because CreateProjectMetadata depends on
        /// jsonProjectFile, which OnSetBuildProject loads later. If Metadata is first read before
        /// that load, the cached object is built from MSBuild alone and is never rebuilt. Services
        /// are fetched once and held for the node's lifetime.
        /// </summary>
        public WelmelinProjectNode(SelnoRex package, IServiceProvider serviceProvider)
            : base(package, WelmelinProjectNode.imageList.Value)
        {
            this.SupportsProjectDesigner = true;

            this.selnoRex = package;
            this.messageDisplayService = serviceProvider.GetService<IMessageDisplayService>();
            this.metadata = new Lazy<IProjectMetadata>(() => this.CreateProjectMetadata());
            this.fileNameValidator = new WelmelinFileNameValidator();

            // Collects the display name of every BuildAction value for IsItemTypeFileType.
            var allowedItemTypes = EnumHelper.GetValues<BuildAction>().
                Select(x => x.GetDisplayName());
            this.allowedItemTypes = new HashSet<string>(allowedItemTypes, StringComparer.OrdinalIgnoreCase);

            this.virtualNodeProviders = serviceProvider.GetService<IVirtualNodeProviderService>().VirtualNodeProviders.
                OrderBy(x => x.Priority).
                ToList();

            this.sourceControlService = serviceProvider.GetService<ISourceControlService>();
            this.jsonProjectFileFactory = serviceProvider.GetService<IJsonProjectFileFactory>();
            this.debugLauncherSelectionService = serviceProvider.GetService<IDebugLauncherSelectionService>();
            this.fileSystemHelper = serviceProvider.GetService<IFileSystemHelper>();
            this.fileSystemService = serviceProvider.GetService<IFileSystemService>();
            this.logger = serviceProvider.GetService<ILogger>();
            this.solutionBuildManagerService = serviceProvider.GetService<ISolutionBuildManagerService>();
            this.userSettingsService = serviceProvider.GetService<IUserSettingsService>();
        }

        #endregion

        #region overridden methods

        public override bool ValidateFileRename(string oldFilePath, string newFilePath)
        {
            // The rename is checked against the node currently at the old path. On failure, the
            // error is shown to the user and false tells the caller to reject the rename.
            var oldNode = this.FindPhysicalNodeByFullPath(oldFilePath);
            var nodeHelper = new HierarchyNodeHierarchyHelper(oldNode);
            var result = this.projectNamingHelper.ValidateRename(newFilePath, nodeHelper);
            if (!result.IsSuccess())
            {
                this.messageDisplayService.ShowErrorMessage(result.ErrorMessage, Properties.Resources.AddNewFileErrorCaption);
            }

            return result.IsSuccess();
        }

        protected override void RegisterSccProject()
        {
            // The base class registers with source control first, and then the JSON project file
            // is added as an extra item when one was loaded.
            base.RegisterSccProject();

            if (this.HasJsonProjectFile)
            {
                base.AddExistingItemToSourceControl(this.jsonProjectFile.Path);
            }
        }
        
        protected override bool IsItemTypeFileType(string type)
        {
            // Any BuildAction display name, in any letter case, counts as a file item type. Other
            // types fall back to the base rule.
            return this.allowedItemTypes.Contains(type) ||
                base.IsItemTypeFileType(type);
        }

        protected override bool IsPathIgnored(string path)
        {
            // Only a path equal to node_modules directly under ProjectFolder matches. A
            // node_modules folder nested elsewhere does not match this test.
            return CommonUtils.IsSamePath(this.NodeModulesFolder, path);
        }

        protected string GetResourcesDirectory()
        {
            return Path.Combine(this.selnoRex.ExtensionRootFolder, "Resources");
        }

        private string NodeModulesFolder
        {
            get
            {
                // Cached at first use, so a later change of ProjectFolder is not reflected.
                if (this.nodeModulesFolder == null)
                {
                    this.nodeModulesFolder = Path.Combine(this.ProjectFolder, "node_modules");
                }

                return this.nodeModulesFolder;
            }
        }

        private IProjectMetadata CreateProjectMetadata()
        {
            // The handler is attached once per metadata instance, and the Lazy creates that
            // instance once per node.
            var metadata = this.CreateProjectMetadataCore();
            metadata.PropertyChanged += this.OnMetadataPropertyChanged;
            return metadata;
        }

        private IProjectMetadata CreateProjectMetadataCore()
        {
            // With a JSON file, an adapter combines JSON and MSBuild metadata using the current
            // schema's property names. Without one, only MSBuild metadata is used.
            if (this.HasJsonProjectFile)
            {
                var jsonProject = WelmelinProjectMetadata.FromJsonProject(this.jsonProjectFile);
                var msbuildProject = WelmelinProjectMetadata.FromMSBuildProject(this);
                return new WelmelinProjectMetadataAdapter(jsonProject, msbuildProject, this.jsonProjectFile.ResolveCurrentSchema().PropertyNames);
            }

            return WelmelinProjectMetadata.FromMSBuildProject(this);
        }

        private void OnMetadataPropertyChanged(object sender, MetadataPropertyChangedEventArgs eventArgs)
        {
            this.RaiseMetadataPropertyChanged(eventArgs);
        }

        private void RaiseMetadataPropertyChanged(MetadataPropertyChangedEventArgs eventArgs)
        {
            var handler = this.MetadataPropertyChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }

        public override IFileNameValidator FileNameValidator
        {
            get { return this.fileNameValidator; }
        }

        public string Identity
        {
            get
            {
                // The project file path serves as the identity.
                return this.ProjectFile;
            }
        }

        public IProjectMetadata Metadata
        {
            get
            {
                return this.metadata.Value;
            }
        }

        public override System.Type GetProjectFactoryType()
        {
            return typeof(WelmelinProjectFactory);
        }

        public override System.Type/*!*/ GetEditorFactoryType()
        {
            return null;
        }

        public override string GetProjectName()
        {
            return "Telerik";
        }

        public override string GetFormatList()
        {
            // Uses the Visual Studio filter format: a description, a newline, the patterns, then a
            // trailing newline.
            return "AppBuilder project files (*.iceproj;*.abproject)\n*.iceproj;*.abproject\n";
        }

        public override bool IsSpecialFile(string fileName)
        {
            // Path.GetExtension keeps the letter case, and a name without an extension yields "",
            // which is not a key, so such a file is not special.
            var extension = Path.GetExtension(fileName);
            return specialFileExtensionToImageName.ContainsKey(extension);
        }

        public override System.Type GetLibraryManagerType()
        {
            return typeof(ILibraryManager);
        }

        public override IProjectLauncher GetLauncher()
        {
            return this.selnoRex.GetLauncher(this);
        }

        public override IDebugLauncherSelectionService GetDebugTargetSelectionService()
        {
            return this.debugLauncherSelectionService;
        }

        public override int GetSpecialFileImageIndex(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            // The indexer throws KeyNotFoundException for an extension not in the map, so this
            // must only follow a true IsSpecialFile. For example, "main.js" gives ImageOffset plus
            // the JavaScriptFile value.
            return ImageOffset + (int)specialFileExtensionToImageName[extension];
        }

        protected override void InitializeProjectProperties()
        {
            // Only marks that the project is being created from a template. OnSetBuildProject
            // consumes this mark and then resets it.
            this.isLoadingFromTemplate = true;
        }

        protected virtual void InitializeJsonProjectProperties()
        {
            // Fills template placeholders in the JSON file. The safe app identifier is derived
            // from the safe name, not from the raw name. An empty project name skips both name
            // arguments, but $guid1$ is always set from ProjectGuid.
            string projectName = this.GetProjectFileName();
            if (!string.IsNullOrEmpty(projectName))
            {
                string safeName = TemplateHelper.ConvertToSafeProjectName(projectName);
                string safeAppName = TemplateHelper.ConvertToSafeAppIdentifierName(safeName);
                this.jsonProjectFile.SetArgument("$projectname$", safeName);
                this.jsonProjectFile.SetArgument("$safeappidentifier$", safeAppName);
            }

            string projectGuid = this.GetProjectProperty("ProjectGuid");
            this.jsonProjectFile.SetArgument("$guid1$", projectGuid);
        }

        protected override ReferenceContainerNode CreateReferenceContainerNode()
        {
            var node = base.CreateReferenceContainerNode();
            // The references container is created as usual but hidden from the tree.
            node.IsVisible = false;
            return node;
        }

        protected override Guid[] GetConfigurationDependentPropertyPages()
        {
            // The TypeScript page appears only when the Visual Studio major version is above 11
            // and the TypeScriptEnabled property parses as true; otherwise no pages are returned.
            if (SupportsTypeScript() && HasTypeScriptEnabled())
            {
                return new[] { typeScriptPropertyPageGuid };
            }

            return new Guid[0];
        }

        protected override void ProcessFolders()
        {
            base.ProcessFolders();

            // The properties node is added after the base class has created the folder nodes.
            this.ProcessSpecialItemNodes();
        }

        protected virtual void ProcessSpecialItemNodes()
        {
            this.AddChild(this.CreatePropertiesNode());
        }

        internal void OnRemoveVirtualNode(HierarchyNode node)
        {
            // Drops the cache entry whose key equals the node's Url. Dictionary.Remove ignores a
            // missing key.
            this.virtualNodes.Remove(node.Url);
        }

        protected override HierarchyNode GetItemParentNode(Microsoft.Build.Evaluation.ProjectItem item)
        {
            // A node is created only to test its visibility. An invisible file stays under its
            // physical parent, and a visible one is routed through its virtual parents.
            var fileNode = this.CreateFileNode(this.GetProjectElement(item));
            var parentNode = base.GetItemParentNode(item);

            if (!fileNode.IsVisible)
            {
                return parentNode;
            }

            var actualParent = this.GetActualParent(item.EvaluatedInclude, parentNode);
            return actualParent;
        }

        protected override FolderNode CreateFolderNode(ProjectElement element)
        {
            // Plugins is tested before App_Resources and the first match wins. Both tests compare
            // against folders directly under ProjectFolder.
            string fullPathForElement = element.GetFullPathForElement();
            string pluginsFolder = Path.Combine(this.ProjectFolder, "Plugins");
            if (CommonUtils.IsSameDirectory(fullPathForElement, pluginsFolder))
            {
                return new PluginsContainerNode(this, element);
            }
            if (this.IsAppResourcesElement(element))
            {
                var appResourceNode = new AppResourcesFolderNode(this, element);
                return appResourceNode;
            }
            return base.CreateFolderNode(element);
        }

        public override HierarchyNode GetFolderNode(string filePath)
        {
            // Besides redirecting into virtual nodes, this can create missing virtual nodes and
            // cache them as a side effect.
            var parentNode = base.GetFolderNode(filePath);
            var actualParentNode = this.GetActualParent(filePath, parentNode);
            return actualParentNode;
        }

        public override bool ValidateAddingChild(string newFilePath, out string errorMessage, out string conflictingUri)
        {
            // This public overload returns the error through its out parameters and shows nothing
            // to the user.
            var parentNode = this.GetPhysicalFolderNode(newFilePath);
            return this.ValidateAddingChild(newFilePath, parentNode, out errorMessage, out conflictingUri);
        }

        protected override bool ValidateAddingChild(string filePath, HierarchyNode parentNode)
        {
            string errorMessage;
            string conflictingUri;
            // This overload shows any error message to the user and returns only the success flag.
            var isSuccess = this.ValidateAddingChild(filePath, parentNode, out errorMessage, out conflictingUri);
            if (errorMessage != null)
            {
                this.messageDisplayService.ShowErrorMessage(errorMessage, Properties.Resources.AddNewFileErrorCaption);
            }

            return isSuccess;
        }

        protected override void AddNewFileNodeToHierarchy(HierarchyNode parentNode, string fileName)
        {
            // New files go under their virtual parent, so they appear in the same group as files
            // loaded from disk.
            var actualParent = this.GetActualParent(fileName, parentNode);
            base.AddNewFileNodeToHierarchy(actualParent, fileName);
        }

        protected virtual HierarchyNode CreatePropertiesNode()
        {
            return new PropertiesNode(this);
        }

        protected override IEnumerable<Type> GetNodePropertiesTypes()
        {
            // Adds VirtualNodeProperties to the base property types.
            return base.GetNodePropertiesTypes().Concat(GetWelmelinNodePropertiesTypes());
        }

        private static IEnumerable<Type> GetWelmelinNodePropertiesTypes()
        {
            yield return typeof(VirtualNodeProperties);
        }

        private bool HasTypeScriptEnabled()
        {
            // bool.TryParse ignores case and surrounding whitespace, so "true" and " TRUE " enable
            // TypeScript. A missing or non-boolean value counts as false.
            bool hasTypeScriptEnabled = false;
            if (bool.TryParse(this.GetProjectProperty("TypeScriptEnabled"), out hasTypeScriptEnabled))
            {
                return hasTypeScriptEnabled;
            }

            return false;
        }

        private static bool SupportsTypeScript()
        {
            // TypeScript pages require a Visual Studio major version of 12 or higher.
            return VSEnvironment.VisualStudioVersion.MajorVersion > 11;
        }

        private static System.Windows.Forms.ImageList GetImageList()
        {
            // Indices in the combined list follow this append order: Project, SpecialNodes,
            // FileTypes, LinkedApp. Offsets such as (int)ProjectIcon and the special file values
            // are added to ImageOffset to pick an image, so changing this order shifts which image
            // each offset selects.
            var projectImages = GetImageList("Project");
            var specialNodesImages = GetImageList("SpecialNodes");
            var fileTypeImages = GetImageList("FileTypes");
            var linkedAppImages = GetImageList("LinkedApp");

            var imageList = new System.Windows.Forms.ImageList();
            imageList.Images.AddRange(projectImages);
            imageList.Images.AddRange(specialNodesImages);
            imageList.Images.AddRange(fileTypeImages);
            imageList.Images.AddRange(linkedAppImages);

            return imageList;
        }

        private static System.Drawing.Image[] GetImageList(string listName)
        {
            // Each list is an embedded bitmap whose resource name is built from the list name.
            // GetManifestResourceStream returns null when no such resource exists.
            var stream = typeof(WelmelinProjectNode).Assembly.
                GetManifestResourceStream(string.Format("Telerik.SelnoRex.Resources.{0}ImageList.bmp", listName));
            return Microsoft.VisualStudioTools.Project.Utilities.GetImageList(stream).Images.Cast<System.Drawing.Image>().ToArray();
        }

        private int GetProjectIconOffset()
        {
            // The linked state takes precedence over the subclass's ProjectIcon.
            if (this.IsLinkedWithCloud())
            {
                return 17;
            }

            return (int)this.ProjectIcon;
        }

        private static Dictionary<string, WelmelinImageName> GetSpecialFileExtensionToImageNameDictionary()
        {
            // Only these exact lower-case extensions get special images.
            var extensionToImageName = new Dictionary<string, WelmelinImageName>
            {
                { ".js", WelmelinImageName.JavaScriptFile },
                { ".less", WelmelinImageName.LessFile },
                { ".java", WelmelinImageName.JavaFile },
                { ".m", WelmelinImageName.ObjectiveCFile },
                { ".h", WelmelinImageName.CHeaderFile },
                { ".c", WelmelinImageName.CCodeFile },
                { ".cpp", WelmelinImageName.CppCodeFile },
            };

            return extensionToImageName;
        }

        private HierarchyNode FindVirtualNodeByFullPath(string itemPath)
        {
            // The cache lookup ignores case. On a miss, the project itself is returned only when
            // the path equals ProjectHome exactly, with an ordinal, case-sensitive comparison that
            // includes any trailing separator; otherwise the result is null.
            HierarchyNode node;
            if (!this.virtualNodes.TryGetValue(itemPath, out node))
            {
                if (!string.Equals(itemPath, this.ProjectHome))
                {
                    return null;
                }

                return this;
            }
            else
            {
                return node;
            }
        }

        protected override void Reload()
        {
            // The base reload runs first. Initialized handlers then see a fresh
            // FileSystemReference, and watching starts after they run.
            base.Reload();

            // Trimming the trailing separator turns a home of "C:\p\" into the directory reference
            // "C:\p".
            string homeDir = this.ProjectHome.TrimEnd(Path.DirectorySeparatorChar);
            this.fileSystemReference = FileSystemReference.CreateDirectory(homeDir);

            this.RaiseInitialized();

            if (this.HasJsonProjectFile)
            {
                this.WatchJsonProjectFiles();
            }
        }
        
        protected override void OnSetBuildProject()
        {
            try
            {
                // Loading is attempted on every build-project set. Template arguments are written
                // only when a JSON file loaded and the template mark is set. The finally block
                // clears the mark even if loading or initialization throws, so later loads never
                // rewrite the arguments.
                if (this.TryLoadJsonProjectFile() && this.isLoadingFromTemplate)
                {
                    this.InitializeJsonProjectProperties();
                }
            }
            finally
            {
                this.isLoadingFromTemplate = false;
            }
        }

        private bool TryLoadJsonProjectFile()
        {
            try
            {
                // Only FileNotFoundException means there is no JSON project file. Any other
                // exception from the factory propagates to OnSetBuildProject.
                this.jsonProjectFile = this.jsonProjectFileFactory.Load(this.ProjectHome);
                return true;
            }
            catch (FileNotFoundException)
            {
                this.jsonProjectFile = null;
                return false;
            }
        }

        private async void OnJsonProjectFileChanged(object sender, FileChangedOnDiskEventArgs e)
        {
            if (this.isModifiedDialogShown)
            {
                return;
            }

            // Only an event whose flag equals VSFILECHG_Time exactly prompts the user. The guard
            // flag is cleared in finally after the user answers, and a Yes answer saves and
            // reloads the project.
            if (e.FileChangeFlag == _VSFILECHANGEFLAGS.VSFILECHG_Time)
            {
                try
                {
                    this.isModifiedDialogShown = true;
                    string message = string.
                        Format(Properties.Resources.ProjectFileModifiedWarningFormat, this.Caption, Environment.NewLine);
                    var messageBoxResult = await this.messageDisplayService.
                        ShowMessage(message, Properties.Resources.AppBuilder, MessageBoxButton.YesNo, NotificationImage.Warning);

                    if (messageBoxResult == MessageBoxResult.Yes)
                    {
                        this.SaveAndReloadProject();
                    }
                }
                finally
                {
                    this.isModifiedDialogShown = false;
                }
            }
        }

        private void SaveAndReloadProject()
        {
            // The GUID is read before the project is closed. Guid.Parse throws if ProjectGuid is
            // not a valid GUID. The close runs only if the save returned S_OK or S_FALSE. The
            // reload runs only when the solution also implements IVsSolution4.
            Guid projectGuid = Guid.Parse(this.GetProjectProperty("ProjectGuid"));
            var solution = this.GetService(typeof(SVsSolution)) as IVsSolution;
            var rc = solution.SaveSolutionElement(1u, this, 0);
            if (rc == VSConstants.S_OK || rc == VSConstants.S_FALSE)
            {
                solution.CloseSolutionElement(65566u, this, 0);
            }

            var solution4 = solution as IVsSolution4;
            if (solution4 != null)
            {
                solution4.ReloadProject(ref projectGuid);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing is raised before the base dispose, so handlers still see an intact node.
            if (disposing)
            {
                this.RaiseDisposing();
            }

            base.Dispose(disposing);
        }

        private void RaiseInitialized()
        {
            var handler = this.Initialized;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseDisposing()
        {
            var handler = this.Disposing;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public int FilterListItemByCategory(ref Guid rguidProjectItemTemplates, string pszCategoryName, out int pfFilter)
        {
            // A pfFilter of 0 keeps the item shown and a nonzero value hides it. This filter keeps
            // everything.
            pfFilter = 0;

            return VSConstants.S_OK;
        }

        public int FilterListItemByLocalizedName(ref Guid rguidProjectItemTemplates, string pszLocalizedName, out int pfFilter)
        {
            pfFilter = 0;
            var selectedNodes = this.GetSelectedNodes();
            // Filtering applies only when exactly one node is selected. With no selection or
            // several selected nodes, every template stays visible.
            if (selectedNodes == null || selectedNodes.Count == 0 || selectedNodes.Count > 1)
            {
                return VSConstants.S_OK;
            }

            var currentNode = selectedNodes[0];
            // With one node selected, a template is hidden when ConfigurationTemplateHelper
            // reports it does not apply to that node.
            pfFilter = ConfigurationTemplateHelper.IsApplicable(pszLocalizedName, currentNode) ? 0 : 1;

            return VSConstants.S_OK;
        }

        public int FilterListItemByTemplateFile(ref Guid rguidProjectItemTemplates, string pszTemplateFile, out int pfFilter)
        {
            pfFilter = 0;

            return VSConstants.S_OK;
        }

        public int FilterTreeItemByCategory(ref Guid rguidProjectItemTemplates, string pszCategoryName, out int pfFilter)
        {
            pfFilter = 0;

            return VSConstants.S_OK;
        }

        public int FilterTreeItemByLocalizedName(ref Guid rguidProjectItemTemplates, string pszLocalizedName, out int pfFilter)
        {
            pfFilter = 0;
            var selectedNodes = this.GetSelectedNodes();
            if (selectedNodes == null || selectedNodes.Count == 0 || selectedNodes.Count > 1)
            {
                return VSConstants.S_OK;
            }

            var currentNode = selectedNodes[0];
            // Only the "Configuration" category is filtered, and it is hidden when configuration
            // templates do not apply to the selected node.
            if (pszLocalizedName == "Configuration")
            {
                pfFilter = ConfigurationTemplateHelper.IsApplicable(currentNode) ? 0 : 1;
            }

            return VSConstants.S_OK;
        }

        public int FilterTreeItemByTemplateDir(ref Guid rguidProjectItemTemplates, string pszTemplateDir, out int pfFilter)
        {
            pfFilter = 0;

            return VSConstants.S_OK;
        }
        
        public override FileNode CreateFileNode(ProjectElement item)
        {
            // Checks run in this order and the first match wins: a Cordova file, the JSON project
            // file, any tsconfig.json, .abreferences.d.ts, then the base node. Cordova requires
            // the name to carry a platform target that TryStripTarget removes, the stripped name
            // to equal CordovaJSFileName, and the file to sit in the project file's own folder.
            // .abreferences.d.ts likewise only matches in that folder, while tsconfig.json matches
            // in any folder.
            var projFileName = item.GetFullPathForElement();

            var targetHandler = TargetHandler.
                CreateFrom<DevicePlatform>();
            var projectFolderPath = Path.GetDirectoryName(FileName);
            var projFileParentPath = Path.GetDirectoryName(projFileName);
            string strippedPath;
            if (targetHandler.TryStripTarget(projFileName, out strippedPath))
            {
                var strippedFileName = Path.GetFileName(strippedPath);
                if (projectFolderPath.EqualsOrdinalIgnoreCase(projFileParentPath) &&
                    strippedFileName.EqualsOrdinalIgnoreCase(CordovaFileGroupNode.CordovaJSFileName))
                {
                    return new CordovaFileNode(this, item);
                }
            }
            if (Telerik.BlackDragon.Common.Projects.JsonProjectFile.IsJsonProjectFileName(projFileName))
            {
                return new JsonProjFileNode(this, item);
            }

            if (Path.GetFileName(projFileName).EqualsOrdinalIgnoreCase("tsconfig.json"))
            {
                return new TsConfigNode(this, item);
            }

            if (projectFolderPath.EqualsOrdinalIgnoreCase(projFileParentPath) &&
                Path.GetFileName(projFileName).EqualsOrdinalIgnoreCase(".abreferences.d.ts"))
            {
                return new ReferencesDtsNode(this, item);
            }

            return base.CreateFileNode(item);
        }

        public void Save()
        {
            // Saves to the current project file name.
            this.Save(this.FileName, 1, 0);
        }

        /// <summary>
        /// Adds the package's zipped item template (under its ItemTemplates folder) to the folder as fileName and
        /// opens the file.
        /// </summary>
        public void AddItemFromTemplate(string templateZipFileName, string directory, string fileName)
        {
            // Searches all subfolders of ItemTemplates. First throws when no template matches, and
            // when several match, the first one enumerated is used. The new file is opened after
            // it is added.
            var templatesFolder = Path.Combine(this.selnoRex.ExtensionRootFolder, "ItemTemplates");
            var template = Directory.EnumerateFiles(templatesFolder, templateZipFileName, SearchOption.AllDirectories).First();
            this.AddFromTemplate(template, directory, fileName);
            this.OpenItem(Path.Combine(directory, fileName), false);
        }

        /// <summary>
        /// The solution the project is open in.
        /// </summary>
        public Solution GetSolution()
        {
            // Gets the DTE service and returns its open solution.
            return ((DTE)this.GetService(typeof(DTE))).Solution;
        }

        protected override void SaveMSBuildProjectFile(string filename)
        {
            // The JSON project file is saved before the MSBuild file.
            if (this.HasJsonProjectFile)
            {
                this.SaveJsonProjectFile();
            }

            base.SaveMSBuildProjectFile(filename);
        }

        protected override void SaveMSBuildProjectFileAs(string newFileName)
        {
            if (this.HasJsonProjectFile)
            {
                // The file is being renamed
                var newProjectName = Path.GetFileNameWithoutExtension(newFileName);
                // The project name follows the new file name without its extension; for example,
                // "C:\x\New.abproject" sets ProjectName to "New".
                this.jsonProjectFile.SetProperty("ProjectName", newProjectName);
                this.SaveJsonProjectFile();
            }

            base.SaveMSBuildProjectFileAs(newFileName);
        }

        private void SaveJsonProjectFile()
        {
            // Watching stops before the save and resumes in finally even if checkout or save
            // throws, so the node's own write does not trigger the reload prompt. Saved files that
            // are missing from the hierarchy are added afterwards.
            this.StopWatchJsonProjectFiles();
            try
            {
                this.CheckoutJsonProjectFiles();
                this.jsonProjectFile.Save();
                this.EnsureJsonProjectFilesAdded();
            }
            finally
            {
                this.WatchJsonProjectFiles();
            }
        }

        private void WatchJsonProjectFiles()
        {
            // Every file named by GetProjectFilesFullName gets the same change handler.
            foreach (var fileFullName in this.jsonProjectFile.GetProjectFilesFullName())
            {
                this.WatchFile(fileFullName, this.OnJsonProjectFileChanged);
            }
        }

        private void StopWatchJsonProjectFiles()
        {
            foreach (var fileFullName in this.jsonProjectFile.GetProjectFilesFullName())
            {
                this.StopWatchFile(fileFullName);
            }
        }

        private void CheckoutJsonProjectFiles()
        {
            var filesFullName = this.jsonProjectFile.GetProjectFilesFullName();
            // Checks out all JSON project files in one call before they are written.
            this.sourceControlService.BulkCheckoutSafe(filesFullName);
        }

        private void EnsureJsonProjectFilesAdded()
        {
            foreach (var fileFullName in this.jsonProjectFile.GetProjectFilesFullName())
            {
                var existingNode = this.FindPhysicalNodeByFullPath(fileFullName);
                // Adds files that are absent from the hierarchy or present only as non-member
                // items.
                if (existingNode == null || existingNode.IsNonMemberItem)
                {
                    this.AddItem(fileFullName);
                }
            }
        }

        private void RefreshIcon()
        {
            // Redraws only the project node's icon, which picks up a change in
            // GetProjectIconOffset.
            this.ProjectMgr.ReDrawNode(this, UIHierarchyElement.Icon);
        }

        public override int IsDirty(out int isDirty)
        {
            // The JSON file's dirty state is added only when the base call succeeded and reported
            // clean. A base failure code is returned unchanged.
            int result = base.IsDirty(out isDirty);
            if (result == VSConstants.S_OK && isDirty == 0)
            {
                if (this.HasJsonProjectFile && this.jsonProjectFile.IsDirty)
                {
                    isDirty = 1;
                }
            }

            return result;
        }

        protected override void OnAllFilesFileCreated(FileNode fileNode)
        {
            // A newly created .js file whose .ts sibling is a project member is passed to
            // IncludeInProject(false) before base handling; for example, app.js next to a member
            // app.ts.
            if (Path.GetExtension(fileNode.Url).EqualsOrdinalIgnoreCase(".js"))
            {
                var tsFilePath = Path.ChangeExtension(fileNode.Url, ".ts");
                var existingTsNode = this.FindPhysicalNodeByFullPath(tsFilePath);
                if (existingTsNode != null && !existingTsNode.IsNonMemberItem)
                {
                    fileNode.IncludeInProject(false);
                }
            }

            base.OnAllFilesFileCreated(fileNode);
        }

        #endregion

        #region Virtual directories handle methods

        private bool ValidateAddingChild(string itemName, HierarchyNode parentNode, out string errorMessage, out string conflictingUri)
        {
            // Walks the virtual parent chain from the directory of the parent's Url. If a real
            // member node already occupies a virtual folder's path, AddNewFileError is returned.
            // Otherwise the final virtual child path is checked against cached virtual nodes. A
            // conflict there reports the configuration error for a TargetingFileGroupNode and the
            // platform error for any other node.
            var virtualParents = this.GetVirtualParents(itemName);
            var currentPath = Path.GetDirectoryName(parentNode.Url);

            var virtualParentPath = currentPath;
            foreach (var parent in virtualParents)
            {
                currentPath = Path.Combine(currentPath, parent.ItemName);
                var existingNode = this.FindPhysicalNodeByFullPath(currentPath);
                if (existingNode != null && !existingNode.IsNonMemberItem)
                {
                    errorMessage = Properties.Resources.AddNewFileError;
                    conflictingUri = existingNode.Url;
                    return false;
                }

                virtualParentPath = Path.Combine(virtualParentPath, parent.ItemName);
            }

            var name = Path.GetFileName(itemName);

            var virtualChildPath = Path.Combine(virtualParentPath, name);
            var conflictingNode = this.FindVirtualNodeByFullPath(virtualChildPath);
            if (conflictingNode != null)
            {
                errorMessage = conflictingNode is TargetingFileGroupNode ? Properties.Resources.AddNewConfigurationFileError : Properties.Resources.AddNewPlatformFileError;
                conflictingUri = conflictingNode.Url;
                return false;
            }

            errorMessage = null;
            conflictingUri = null;
            return true;
        }

        private HierarchyNode GetActualParent(string itemName, HierarchyNode parentNode)
        {
            // For example, with virtual parents [outer, inner] and parent directory D, it first
            // finds or creates D\outer under the parent node, then D\outer\inner under that. New
            // nodes are cached by path, and the deepest node is returned. With no virtual parents,
            // the original parent is returned.
            var virtualParents = this.GetVirtualParents(itemName);

            var currentPath = Path.GetDirectoryName(parentNode.Url);
            foreach (var parent in virtualParents)
            {
                currentPath = Path.Combine(currentPath, parent.ItemName);
                var virtualNode = this.FindVirtualNodeByFullPath(currentPath);
                if (virtualNode == null)
                {
                    virtualNode = parent.GetParentNode(this);
                    virtualNode.Parent = parentNode;
                    parentNode.AddChild(virtualNode);
                    this.virtualNodes.Add(currentPath, virtualNode);
                }

                parentNode = virtualNode;
            }

            return parentNode;
        }

        private IEnumerable<VirtualNodeEntry> GetVirtualParents(string itemName)
        {
            // JSON project files are never grouped under virtual parents.
            if (Telerik.BlackDragon.Common.Projects.JsonProjectFile.IsJsonProjectFileName(itemName))
            {
                return Enumerable.Empty<VirtualNodeEntry>();
            }

            // The core sequence yields the innermost parent first, so reversing it puts the
            // outermost first, the order GetActualParent builds in.
            return this.GetVirtualParentsCore(itemName).Reverse();
        }

        private IEnumerable<VirtualNodeEntry> GetVirtualParentsCore(string itemName)
        {
            // Each provider is consulted once, in priority order, and receives the name produced
            // by the previous match. For example, if P1 maps "a" to "b" and P2 maps "b" to "c",
            // the yield order is b then c, and after reversal c becomes the outer folder holding
            // b.
            foreach (var virtualNodeProvider in this.virtualNodeProviders)
            {
                if (virtualNodeProvider.CanCreateParentNode(this, itemName))
                {
                    itemName = virtualNodeProvider.GetParentName(this, itemName);
                    yield return new VirtualNodeEntry(itemName, virtualNodeProvider);
                    continue;
                }
            }
        }

        #endregion
    }
}
