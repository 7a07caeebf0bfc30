// Stand-in for the project-system base's root node of a project (Microsoft.VisualStudioTools.Project.ProjectNode):
// the node that a project factory creates, sites and loads from an MSBuild project file, and that holds the
// project's item tree, its properties and its build.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Execution;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudioTools.Project
{
    public abstract partial class ProjectNode : HierarchyNode, IVsUIHierarchy, IDisposable
    {
        private readonly Dictionary<string, EventHandler<FileChangedOnDiskEventArgs>> watchedFiles = new Dictionary<string, EventHandler<FileChangedOnDiskEventArgs>>(StringComparer.OrdinalIgnoreCase);
        private TaskCompletionSource<ProjectInstance> buildResult = new TaskCompletionSource<ProjectInstance>();
        private bool isDirty;

        protected ProjectNode()
        {
            this.ProjectMgr = this;
            this.ID = VSConstants.VSITEMID_ROOT;
            this.ConfigProvider = new ConfigProvider(this);
        }

        public event EventHandler<ProjectPropertyChangedArgs> ProjectPropertyChanged;

        /// <summary>
        /// Raised when a node is added to, removed from or changed in the project's tree.
        /// </summary>
        public event EventHandler<HierarchyNodeEventArgs> ItemAdded;

        public event EventHandler<HierarchyNodeEventArgs> ItemDeleted;

        public event EventHandler<HierarchyNodeEventArgs> ItemChanged;

        /// <summary>
        /// The shell's services, as set by SetSite.
        /// </summary>
        public ServiceProvider Site { get; private set; }

        /// <summary>
        /// The project collection the project file is loaded into; the factory sets it before Load.
        /// </summary>
        public ProjectCollection BuildEngine { get; set; }

        public Microsoft.Build.Evaluation.Project BuildProject { get; private set; }

        public string FileName { get; private set; }

        public string ProjectFile
        {
            get { return this.FileName; }
        }

        /// <summary>
        /// The project's folder, ending with a separator.
        /// </summary>
        public string ProjectHome
        {
            get { return CommonUtils.NormalizeDirectoryPath(Path.GetDirectoryName(this.FileName)); }
        }

        public string ProjectFolder
        {
            get { return Path.GetDirectoryName(this.FileName); }
        }

        public override string Url
        {
            get { return this.FileName; }
        }

        public override string Caption
        {
            get { return Path.GetFileNameWithoutExtension(this.FileName); }
        }

        public ConfigProvider ConfigProvider { get; private set; }

        /// <summary>
        /// The project's ProjectGuid property.
        /// </summary>
        public Guid ProjectGuid
        {
            get
            {
                Guid guid;
                return Guid.TryParse(this.GetProjectProperty("ProjectGuid"), out guid) ? guid : Guid.Empty;
            }
        }

        /// <summary>
        /// The project's instance id in the solution (VSHPROPID_ProjectIDGuid), kept as the ProjectGuid property.
        /// </summary>
        public Guid ProjectIDGuid
        {
            get { return this.ProjectGuid; }
            set { this.SetProjectProperty("ProjectGuid", value.ToString("B")); }
        }

        /// <summary>
        /// True once the shell has closed the project.
        /// </summary>
        public bool IsClosed { get; private set; }

        public bool SupportsProjectDesigner { get; set; }

        /// <summary>
        /// File change notifications are held back while this is above zero.
        /// </summary>
        protected int FileChangeNotificationsSuppressed { get; private set; }

        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider site)
        {
            this.Site = new ServiceProvider(site);
            return VSConstants.S_OK;
        }

        public object GetService(Type serviceType)
        {
            return this.Site != null ? this.Site.GetService(serviceType) : null;
        }

        /// <summary>
        /// Loads the project file. When the project is created from a template (CPF_CLONEFILE), the template's
        /// project file is first copied to location\name with the template's extension and a new ProjectGuid,
        /// together with the files its items name.
        /// </summary>
        public virtual void Load(string fileName, string location, string name, uint flags, ref Guid iidProject, out int canceled)
        {
            canceled = 0;
            var projectFile = fileName;
            if ((flags & (uint)__VSCREATEPROJFLAGS.CPF_CLONEFILE) != 0)
            {
                projectFile = Path.Combine(location, name + Path.GetExtension(fileName));
                this.CloneTemplate(fileName, location, projectFile);
                this.FileName = projectFile;
                this.InitializeProjectProperties();
            }

            this.FileName = projectFile;
            this.SetBuildProject((this.BuildEngine ?? ProjectCollection.GlobalProjectCollection).LoadProject(projectFile));
            this.Reload();
        }

        private void CloneTemplate(string templateFile, string location, string projectFile)
        {
            Directory.CreateDirectory(location);
            var template = Microsoft.Build.Construction.ProjectRootElement.Open(templateFile, this.BuildEngine ?? ProjectCollection.GlobalProjectCollection);
            var templateFolder = Path.GetDirectoryName(templateFile);
            foreach (var item in template.Items.Where(i => this.IsItemTypeFileType(i.ItemType)))
            {
                var source = Path.Combine(templateFolder, item.Include);
                var target = Path.Combine(location, item.Include);
                if (File.Exists(source) && !CommonUtils.IsSamePath(source, target))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(source, target, true);
                }
            }

            var guid = template.Properties.FirstOrDefault(p => p.Name == "ProjectGuid");
            if (guid != null)
            {
                guid.Value = Guid.NewGuid().ToString("B");
            }

            template.Save(projectFile);
        }

        private void SetBuildProject(Microsoft.Build.Evaluation.Project project)
        {
            this.BuildProject = project;
            this.OnSetBuildProject();
        }

        /// <summary>
        /// Builds the item tree from the project file's items and folders.
        /// </summary>
        protected virtual void Reload()
        {
            this.ProcessFolders();
            this.ProcessFiles();
        }

        protected virtual void ProcessFolders()
        {
            foreach (var item in this.BuildProject.GetItems("Folder"))
            {
                var path = CommonUtils.GetAbsoluteFilePath(this.ProjectHome, item.EvaluatedInclude);
                if (this.FindPhysicalNodeByFullPath(path) == null)
                {
                    this.GetFolderNode(path);
                }
            }
        }

        private void ProcessFiles()
        {
            foreach (var item in this.BuildProject.Items.Where(i => this.IsItemTypeFileType(i.ItemType)).ToArray())
            {
                var parent = this.GetItemParentNode(item);
                parent.AddChild(this.CreateFileNode(this.GetProjectElement(item)));
            }
        }

        protected virtual void OnSetBuildProject()
        {
        }

        protected virtual void InitializeProjectProperties()
        {
        }

        protected virtual bool IsItemTypeFileType(string type)
        {
            return string.Equals(type, "Content", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(type, "Compile", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(type, "None", StringComparison.OrdinalIgnoreCase);
        }

        protected virtual bool IsPathIgnored(string path)
        {
            return false;
        }

        public ProjectElement GetProjectElement(ProjectItem item)
        {
            return new ProjectElement(this, item);
        }

        public virtual FileNode CreateFileNode(ProjectElement item)
        {
            return new FileNode(this, item);
        }

        protected virtual FolderNode CreateFolderNode(ProjectElement element)
        {
            return new FolderNode(this, element);
        }

        protected virtual ReferenceContainerNode CreateReferenceContainerNode()
        {
            return new ReferenceContainerNode(this);
        }

        /// <summary>
        /// The folder node an item goes under: the node of the item's folder, created as needed.
        /// </summary>
        protected virtual HierarchyNode GetItemParentNode(ProjectItem item)
        {
            var path = CommonUtils.GetAbsoluteFilePath(this.ProjectHome, item.EvaluatedInclude);
            return this.GetFolderNode(path);
        }

        /// <summary>
        /// The node of the folder that holds the file, creating the folder nodes on the way.
        /// </summary>
        public virtual HierarchyNode GetFolderNode(string filePath)
        {
            return this.GetPhysicalFolderNode(filePath);
        }

        public HierarchyNode GetPhysicalFolderNode(string filePath)
        {
            var folder = Path.GetDirectoryName(filePath);
            if (CommonUtils.IsSameDirectory(folder, this.ProjectHome))
            {
                return this;
            }

            var existing = this.FindPhysicalNodeByFullPath(CommonUtils.NormalizeDirectoryPath(folder));
            if (existing != null)
            {
                return existing;
            }

            var parent = this.GetPhysicalFolderNode(folder);
            var node = this.CreateFolderNode(new ProjectElement(this, CommonUtils.NormalizeDirectoryPath(folder)));
            parent.AddChild(node);
            return node;
        }

        public HierarchyNode VerifySubFolderExists(string subFolder, HierarchyNode parent, bool createIfMissing)
        {
            var path = CommonUtils.GetAbsoluteDirectoryPath(Path.GetDirectoryName(parent.Url) ?? this.ProjectHome, subFolder);
            var node = this.FindPhysicalNodeByFullPath(path);
            if (node == null && (createIfMissing || Directory.Exists(path)))
            {
                node = this.CreateFolderNode(new ProjectElement(this, path));
                parent.AddChild(node);
            }

            return node;
        }

        /// <summary>
        /// Whether the project's tree holds a file or folder node at the full path.
        /// </summary>
        public bool ItemExists(string fullPath)
        {
            return this.FindPhysicalNodeByFullPath(fullPath) != null;
        }

        public HierarchyNode FindPhysicalNodeByFullPath(string path)
        {
            return this.AllNodes.FirstOrDefault(n => n != this && !(n is VirtualFolderNode) && n.Url != null && CommonUtils.IsSamePath(n.Url, path));
        }

        public virtual bool ValidateAddingChild(string newFilePath, out string errorMessage, out string conflictingUri)
        {
            errorMessage = null;
            conflictingUri = null;
            return true;
        }

        protected virtual bool ValidateAddingChild(string filePath, HierarchyNode parentNode)
        {
            return true;
        }

        /// <summary>
        /// Adds a file to the project file and to the tree.
        /// </summary>
        public HierarchyNode AddItem(string fullPath)
        {
            var parent = this.GetFolderNode(fullPath);
            if (!this.ValidateAddingChild(fullPath, parent))
            {
                return null;
            }

            this.AddNewFileNodeToHierarchy(parent, fullPath);
            return this.FindPhysicalNodeByFullPath(fullPath);
        }

        public HierarchyNode AddDirectory(string fullPath)
        {
            Directory.CreateDirectory(fullPath);
            var path = CommonUtils.NormalizeDirectoryPath(fullPath);
            var relative = this.GetRelativePath(path);
            if (!this.BuildProject.GetItems("Folder").Any(i => string.Equals(i.EvaluatedInclude, relative, StringComparison.OrdinalIgnoreCase)))
            {
                this.BuildProject.AddItem("Folder", relative);
                this.isDirty = true;
            }

            return this.GetPhysicalFolderNode(Path.Combine(path, "."));
        }

        protected virtual void AddNewFileNodeToHierarchy(HierarchyNode parentNode, string fileName)
        {
            var existing = this.FindPhysicalNodeByFullPath(fileName);
            if (existing != null)
            {
                existing.IsNonMemberItem = false;
                return;
            }

            // Every new file becomes a Content item in this stub. The library picks the item type
            // from the file, such as Compile for the project's code files.
            var item = this.BuildProject.AddItem("Content", this.GetRelativePath(fileName)).First();
            this.isDirty = true;
            var node = this.CreateFileNode(this.GetProjectElement(item));
            parentNode.AddChild(node);
            this.OnAllFilesFileCreated(node);
        }

        /// <summary>
        /// Takes the file's or folder's item out of the project file and its node out of the tree.
        /// </summary>
        public void RemoveItem(string fullPath)
        {
            var relative = this.GetRelativePath(fullPath).TrimEnd(Path.DirectorySeparatorChar);
            foreach (var item in this.BuildProject.Items.Where(i => string.Equals(i.EvaluatedInclude.TrimEnd(Path.DirectorySeparatorChar), relative, StringComparison.OrdinalIgnoreCase)).ToArray())
            {
                this.BuildProject.RemoveItem(item);
                this.isDirty = true;
            }

            var node = this.FindPhysicalNodeByFullPath(fullPath);
            node?.Parent?.RemoveChild(node);
        }

        /// <summary>
        /// Packs the nodes for a paste or drop; the cut flag is kept for a move.
        /// </summary>
        public DataObject PackageSelectionDataObject(IEnumerable<HierarchyNode> nodes, bool cutHighlightItems)
        {
            return new DataObject(nodes.ToArray(), cutHighlightItems);
        }

        /// <summary>
        /// Copies or moves the packed files and folders, on disk and in the project, into the target folder node.
        /// </summary>
        public void ProcessSelectionDataObject(DataObject dataObject, HierarchyNode targetNode, bool mouseDropping, DropEffect dropEffect)
        {
            var targetFolder = targetNode.Url.TrimEnd(Path.DirectorySeparatorChar);
            foreach (var node in dataObject.Nodes)
            {
                var sourcePath = node.Url.TrimEnd(Path.DirectorySeparatorChar);
                var destinationPath = Path.Combine(targetFolder, Path.GetFileName(sourcePath));
                var isFolder = Directory.Exists(sourcePath);
                var files = isFolder ? Directory.GetFiles(sourcePath, "*", SearchOption.AllDirectories) : new[] { sourcePath };
                var memberFiles = files.Where(file => this.FindPhysicalNodeByFullPath(file) != null).ToArray();
                if (dropEffect == DropEffect.Move)
                {
                    this.RemoveItem(node.Url);
                    foreach (var file in memberFiles)
                    {
                        this.RemoveItem(file);
                    }

                    if (isFolder)
                    {
                        Directory.Move(sourcePath, destinationPath);
                    }
                    else
                    {
                        File.Move(sourcePath, destinationPath);
                    }
                }
                else if (isFolder)
                {
                    foreach (var file in files)
                    {
                        var copy = destinationPath + file.Substring(sourcePath.Length);
                        Directory.CreateDirectory(Path.GetDirectoryName(copy));
                        File.Copy(file, copy);
                    }
                }
                else
                {
                    File.Copy(sourcePath, destinationPath);
                }

                if (isFolder)
                {
                    this.AddDirectory(destinationPath);
                }

                foreach (var file in memberFiles)
                {
                    var newPath = isFolder ? destinationPath + file.Substring(sourcePath.Length) : destinationPath;
                    this.AddDirectory(Path.GetDirectoryName(newPath));
                    this.AddItem(newPath);
                }
            }
        }

        /// <summary>
        /// The nodes of a copy, cut or drag.
        /// </summary>
        public sealed class DataObject
        {
            internal DataObject(HierarchyNode[] nodes, bool isCut)
            {
                this.Nodes = nodes;
                this.IsCut = isCut;
            }

            public IReadOnlyList<HierarchyNode> Nodes { get; private set; }

            public bool IsCut { get; private set; }
        }

        protected virtual void OnAllFilesFileCreated(FileNode fileNode)
        {
        }

        private string GetRelativePath(string fullPath)
        {
            var home = new Uri(this.ProjectHome);
            return Uri.UnescapeDataString(home.MakeRelativeUri(new Uri(fullPath)).ToString()).Replace('/', Path.DirectorySeparatorChar);
        }

        public string GetProjectProperty(string propertyName)
        {
            return this.BuildProject.GetPropertyValue(propertyName);
        }

        public void SetProjectProperty(string propertyName, string propertyValue)
        {
            var oldValue = this.GetProjectProperty(propertyName);
            if (oldValue == propertyValue)
            {
                return;
            }

            this.BuildProject.SetProperty(propertyName, propertyValue);
            this.isDirty = true;
            this.ProjectPropertyChanged?.Invoke(this, new ProjectPropertyChangedArgs(propertyName, oldValue, propertyValue));
        }

        public void RemoveProjectProperty(string propertyName)
        {
            var property = this.BuildProject.GetProperty(propertyName);
            if (property != null && !property.IsImported)
            {
                var oldValue = property.EvaluatedValue;
                this.BuildProject.RemoveProperty(property);
                this.isDirty = true;
                this.ProjectPropertyChanged?.Invoke(this, new ProjectPropertyChangedArgs(propertyName, oldValue, null));
            }
        }

        public string GetProjectFileName()
        {
            return Path.GetFileNameWithoutExtension(this.FileName);
        }

        public string GetWorkingDirectory()
        {
            return this.ProjectFolder;
        }

        public virtual int IsDirty(out int isDirty)
        {
            isDirty = this.isDirty || this.BuildProject.IsDirty ? 1 : 0;
            return VSConstants.S_OK;
        }

        public int Save(string fileToBeSaved, int remember, uint formatIndex)
        {
            var target = string.IsNullOrEmpty(fileToBeSaved) ? this.FileName : fileToBeSaved;
            if (CommonUtils.IsSamePath(target, this.FileName))
            {
                this.SaveMSBuildProjectFile(target);
            }
            else
            {
                this.SaveMSBuildProjectFileAs(target);
            }

            return VSConstants.S_OK;
        }

        protected virtual void SaveMSBuildProjectFile(string filename)
        {
            this.BuildProject.Save(filename);
            this.isDirty = false;
        }

        protected virtual void SaveMSBuildProjectFileAs(string newFileName)
        {
            this.BuildProject.Save(newFileName);
            this.FileName = newFileName;
            this.isDirty = false;
        }

        /// <summary>
        /// Opens the file in its editor; with no shell to show it, the default program opens it.
        /// </summary>
        public EnvDTE.Window OpenItem(string fullPath, bool openWithEditor)
        {
            var openDocument = this.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
            if (openDocument != null)
            {
                Guid logicalView = VSConstants.LOGVIEWID_Primary;
                Microsoft.VisualStudio.OLE.Interop.IServiceProvider sp;
                IVsUIHierarchy hierarchy;
                uint itemId;
                IVsWindowFrame frame;
                ErrorHandler.ThrowOnFailure(openDocument.OpenDocumentViaProject(fullPath, ref logicalView, out sp, out hierarchy, out itemId, out frame));
                if (frame != null)
                {
                    frame.Show();
                    return VsShellUtilities.GetWindowObject(frame);
                }
            }

            return null;
        }

        public void RaiseItemChanged(HierarchyNode node)
        {
            this.ItemChanged?.Invoke(this, new HierarchyNodeEventArgs(node));
        }

        internal void OnItemAdded(HierarchyNode node)
        {
            this.ItemAdded?.Invoke(this, new HierarchyNodeEventArgs(node));
        }

        internal void OnItemDeleted(HierarchyNode node)
        {
            this.ItemDeleted?.Invoke(this, new HierarchyNodeEventArgs(node));
        }

        public void SuppressFileChangeNotifications()
        {
            this.FileChangeNotificationsSuppressed++;
        }

        public void RestoreFileChangeNotifications()
        {
            this.FileChangeNotificationsSuppressed--;
        }

        /// <summary>
        /// Calls the handler when the file changes on disk (the shell's file change service reports it).
        /// </summary>
        public void WatchFile(string fileName, EventHandler<FileChangedOnDiskEventArgs> handler)
        {
            this.watchedFiles[fileName] = handler;
        }

        public void StopWatchFile(string fileName)
        {
            this.watchedFiles.Remove(fileName);
        }

        /// <summary>
        /// What the file change service calls for a watched file.
        /// </summary>
        public void OnFileChangedOnDisk(string fileName, _VSFILECHANGEFLAGS flags)
        {
            EventHandler<FileChangedOnDiskEventArgs> handler;
            if (this.FileChangeNotificationsSuppressed == 0 && this.watchedFiles.TryGetValue(fileName, out handler))
            {
                handler(this, new FileChangedOnDiskEventArgs(fileName, flags));
            }
        }

        /// <summary>
        /// Both source control hooks have empty bodies here. The library registers the project and
        /// the files added to it with the shell's source control service.
        /// </summary>
        protected virtual void RegisterSccProject()
        {
        }

        protected void AddExistingItemToSourceControl(string path)
        {
        }

        protected virtual QueryStatusResult QueryStatusCommandFromOleCommandTarget(Guid cmdGroup, uint cmd, out bool handled)
        {
            handled = false;
            return QueryStatusResult.NOTSUPPORTED;
        }

        protected virtual Guid[] GetConfigurationDependentPropertyPages()
        {
            return new Guid[0];
        }

        protected virtual IEnumerable<Type> GetPropertyPagesTypesOverride()
        {
            return Enumerable.Empty<Type>();
        }

        protected virtual IEnumerable<Type> GetNodePropertiesTypes()
        {
            yield return typeof(NodeProperties);
        }

        /// <summary>
        /// Builds the project with the configuration's global property; the result comes from GetBuildResult.
        /// </summary>
        internal void StartBuild(string configurationName)
        {
            // The build runs in full on the calling thread, so the task is already finished when
            // StartBuild returns. The library starts the build through the build manager and
            // completes the task later.
            this.buildResult = new TaskCompletionSource<ProjectInstance>();
            try
            {
                var instance = this.BuildProject.CreateProjectInstance();
                instance.SetProperty("Configuration", configurationName);
                var targets = instance.DefaultTargets.ToArray();
                if (!instance.Build(targets, null))
                {
                    throw new InvalidOperationException(string.Format("The build of {0} failed.", this.FileName));
                }

                this.buildResult.SetResult(instance);
            }
            catch (Exception e)
            {
                this.buildResult.SetException(e);
            }
        }

        protected Task<ProjectInstance> GetBuildResult()
        {
            return this.buildResult.Task;
        }

        #region IVsHierarchy

        public int GetSite(out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP)
        {
            ppSP = this.Site != null ? (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)this.Site.GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)) : null;
            return VSConstants.S_OK;
        }

        public int QueryClose(out int pfCanClose)
        {
            pfCanClose = 1;
            return VSConstants.S_OK;
        }

        public int Close()
        {
            this.IsClosed = true;
            this.Dispose();
            return VSConstants.S_OK;
        }

        public int GetGuidProperty(uint itemid, int propid, out Guid pguid)
        {
            // Only the project instance id is answered here, and for any item id. Other ids, such
            // as the type GUID, give DISP_E_MEMBERNOTFOUND, where the library answers them.
            pguid = propid == (int)__VSHPROPID.VSHPROPID_ProjectIDGuid ? this.ProjectIDGuid : Guid.Empty;
            return pguid == Guid.Empty ? VSConstants.DISP_E_MEMBERNOTFOUND : VSConstants.S_OK;
        }

        public int SetGuidProperty(uint itemid, int propid, ref Guid rguid)
        {
            if (propid != (int)__VSHPROPID.VSHPROPID_ProjectIDGuid)
            {
                return VSConstants.DISP_E_MEMBERNOTFOUND;
            }

            this.ProjectIDGuid = rguid;
            return VSConstants.S_OK;
        }

        public int GetProperty(uint itemid, int propid, out object pvar)
        {
            pvar = null;
            var node = this.NodeFromItemId(itemid);
            if (node == null)
            {
                return VSConstants.E_INVALIDARG;
            }

            // Only these property ids are known here, and the automation object only for the root.
            // Any other id gives DISP_E_MEMBERNOTFOUND, while the library answers many more, such
            // as the parent, first child and next sibling ids by which the shell walks the tree.
            switch ((__VSHPROPID)propid)
            {
                case __VSHPROPID.VSHPROPID_Name:
                case __VSHPROPID.VSHPROPID_Caption:
                    pvar = node.Caption;
                    break;
                case __VSHPROPID.VSHPROPID_IconIndex:
                    pvar = node.ImageIndex;
                    break;
                case __VSHPROPID.VSHPROPID_ProjectDir:
                    pvar = this.ProjectFolder;
                    break;
                case __VSHPROPID.VSHPROPID_ExtObject:
                    pvar = node == this ? this.GetAutomationObject() : null;
                    break;
                case (__VSHPROPID)__VSHPROPID2.VSHPROPID_SupportsProjectDesigner:
                    pvar = this.SupportsProjectDesigner;
                    break;
                case (__VSHPROPID)__VSHPROPID2.VSHPROPID_PropertyPagesCLSIDList:
                    pvar = GuidList(this.GetPropertyPagesTypesOverride().Select(type => type.GUID));
                    break;
                case (__VSHPROPID)__VSHPROPID2.VSHPROPID_CfgPropertyPagesCLSIDList:
                    pvar = GuidList(this.GetConfigurationDependentPropertyPages());
                    break;
            }

            return pvar != null ? VSConstants.S_OK : VSConstants.DISP_E_MEMBERNOTFOUND;
        }

        private static string GuidList(IEnumerable<Guid> guids)
        {
            return string.Join(";", guids.Select(guid => guid.ToString("B")));
        }

        public int SetProperty(uint itemid, int propid, object var)
        {
            // Every property set is refused here, whatever the item or id. The library stores
            // several of them, such as whether a node is expanded.
            return VSConstants.DISP_E_MEMBERNOTFOUND;
        }

        public int GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested)
        {
            ppHierarchyNested = IntPtr.Zero;
            pitemidNested = 0;
            return VSConstants.E_FAIL;
        }

        public int GetCanonicalName(uint itemid, out string pbstrName)
        {
            // The item id is ignored and the project file is given for every item. The library
            // gives the canonical name of the item itself.
            pbstrName = this.FileName;
            return VSConstants.S_OK;
        }

        public int ParseCanonicalName(string pszName, out uint pitemid)
        {
            // Every name maps to the root here, where the library looks for the node whose
            // canonical name matches.
            pitemid = VSConstants.VSITEMID_ROOT;
            return VSConstants.S_OK;
        }

        public int Unused0()
        {
            return VSConstants.E_NOTIMPL;
        }

        public int Unused1()
        {
            return VSConstants.E_NOTIMPL;
        }

        public int Unused2()
        {
            return VSConstants.E_NOTIMPL;
        }

        public int Unused3()
        {
            return VSConstants.E_NOTIMPL;
        }

        public int Unused4()
        {
            return VSConstants.E_NOTIMPL;
        }

        public int AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie)
        {
            pdwCookie = ++this.lastEventCookie;
            this.hierarchyEventSinks.Add(pdwCookie, pEventSink);
            return VSConstants.S_OK;
        }

        public int UnadviseHierarchyEvents(uint dwCookie)
        {
            this.hierarchyEventSinks.Remove(dwCookie);
            return VSConstants.S_OK;
        }

        #endregion

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Nothing is released here, so Close only sets IsClosed. The library's ProjectNode frees
        /// what the project holds, and unloads the project file from its collection as part of
        /// that.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
