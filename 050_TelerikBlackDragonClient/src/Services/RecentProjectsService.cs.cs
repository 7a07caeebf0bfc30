/*
 * Shows Visual Studio's recent projects list, filtered to solutions that declare an .iceproj
 * project, and reopens entries from it. After MEF supplies the imports, Initialize fetches the
 * shell's MRU data source, copies its items into mruProjectsItems and subscribes to collection
 * changes. Every change rebuilds that copy and raises RecentProjectsChanged. GetRecentProjects
 * reads each copied item, and OpenRecentProject uses an item's position in the same copy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Client.Logging;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof(IRecentProjectsService))]
    public class RecentProjectsService : IRecentProjectsService, IPartImportsSatisfiedNotification
    {
        public event EventHandler RecentProjectsChanged;
        private const string MruProjectsGuidString = "9099ad98-3136-4aca-a9ac-7eeeaee51dca";
        private const string MruItemDisplayTextPropertyName = "DisplayText";
        private const string MruItemPathPropertyName = "Path";
        private VsUICollectionChangeEventsListener vsCollectionEventsListener;
        private IVsUIDataSource mruProjectsDataSource;
        /// <summary>
        /// Snapshot of the MRU collection's items in collection order; a position in this list is
        /// the index passed to the open command.
        /// </summary>
        private IList<IVsUIDataSource> mruProjectsItems;

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// Runs once MEF has set FileSystemHelper and Logger. A failure is only logged, which
        /// leaves mruProjectsItems null.
        /// </summary>
        public void OnImportsSatisfied()
        {
            try
            {
                this.Initialize();
            }
            catch (Exception exception)
            {
                this.Logger.LogException(exception);
            }
        }

        public IEnumerable<RecentProject> GetRecentProjects()
        {
            var recentProjects = new List<RecentProject>();

            // If Initialize failed, iterating the null snapshot throws here; the outer catch logs
            // it and an empty list is returned.
            try
            {
                foreach (var recentProject in this.mruProjectsItems)
                {
                    // Per-item catch: an entry whose values cannot be read, or whose file cannot
                    // be opened, is logged and skipped while the rest are still listed.
                    try
                    {
                        var name = this.GetDataSourceValue<string>(recentProject, MruItemDisplayTextPropertyName);
                        var path = this.GetDataSourceValue<string>(recentProject, MruItemPathPropertyName);

                        var fileExists = this.FileSystemHelper.FileExists(path);

                        // Both tests must pass. Missing files are dropped without being opened,
                        // and existing solutions are kept only when IsIceProjectSolution finds an
                        // .iceproj project in them.
                        if (fileExists && this.IsIceProjectSolution(path))
                        {
                            var recentProjectModel = new RecentProject
                            {
                                Name = name,
                                Path = path,
                                Source = recentProject
                            };

                            recentProjects.Add(recentProjectModel);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Logger.LogException(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
            }

            return recentProjects;
        }

        public void OpenRecentProject(RecentProject recentProject)
        {
            // UpdateMruProjectItems adds items in the collection's own order, so the position in
            // the snapshot is the index the data source expects for its open command.
            int index = this.mruProjectsItems.IndexOf(recentProject.Source);
            object result;
            this.mruProjectsDataSource.Invoke(MruListDataSourceSchema.OpenCommandName, index, out result);
        }

        private void Initialize()
        {
            IVsDataSourceFactory dataSourceFactory = Package.GetGlobalService(typeof(SVsDataSourceFactory)) as IVsDataSourceFactory;
            var mruGuid = new Guid(MruProjectsGuidString);

            // Requests version 1 of the data source named by the GUID constant; the next line
            // reads its Items property.
            dataSourceFactory.GetDataSource(ref mruGuid, 1u, out this.mruProjectsDataSource);

            var mruProjectsCollection = this.GetDataSourceValue<IVsUICollection>(this.mruProjectsDataSource, MruListDataSourceSchema.ItemsPropertyName);
            this.UpdateMruProjectItems(mruProjectsCollection);

            this.vsCollectionEventsListener = new VsUICollectionChangeEventsListener(mruProjectsCollection, this.OnItemsPropertyChanged);
        }

        /// <summary>
        /// The snapshot is rebuilt before the event is raised, so handlers that call
        /// GetRecentProjects see the new items.
        /// </summary>
        private void OnItemsPropertyChanged()
        {
            var mruProjectsCollection = this.GetDataSourceValue<IVsUICollection>(this.mruProjectsDataSource, MruListDataSourceSchema.ItemsPropertyName);
            this.UpdateMruProjectItems(mruProjectsCollection);

            EventHelper.RaiseEvent(this, this.RecentProjectsChanged);
        }

        private void UpdateMruProjectItems(IVsUICollection mruProjectsCollection)
        {
            // A new list is assigned instead of clearing the old one, so a loop still walking the
            // previous snapshot is not disturbed. With a count of 3, items 0, 1 and 2 are added in
            // that order.
            this.mruProjectsItems = new List<IVsUIDataSource>();
            uint recentProjectsCount;
            mruProjectsCollection.get_Count(out recentProjectsCount);

            for (var i = 0u; i < recentProjectsCount; i++)
            {
                IVsUIDataSource dataSource;
                mruProjectsCollection.GetItem(i, out dataSource);
                this.mruProjectsItems.Add(dataSource);
            }
        }

        /// <summary>
        /// Reads the named property as an IVsUIObject and then its raw data; the as cast yields
        /// null when the data is not a TValue.
        /// </summary>
        private TValue GetDataSourceValue<TValue>(IVsUIDataSource dataSource, string propertyName) where TValue : class
        {
            IVsUIObject dataSourceValue;
            dataSource.GetValue(propertyName, out dataSourceValue);

            object result;
            dataSourceValue.get_Data(out result);

            return result as TValue;
        }

        /// <summary>
        /// Scans a .sln file line by line until the Global section, where project declarations end.
        /// A line such as Project("{...}") = "App", "App\App.iceproj", "{...}" returns true, while
        /// reaching Global or the end of the file returns false. Both checks are case-sensitive.
        /// </summary>
        private bool IsIceProjectSolution(string slnPath)
        {
            using (var reader = new StreamReader(this.FileSystemHelper.OpenFile(slnPath)))
            {
                while (!reader.EndOfStream)
                {
                    var line = reader.ReadLine();
                    var isProjectSectionStarter = line.StartsWith(@"Global");
                    if (isProjectSectionStarter)
                    {
                        break;
                    }

                    var isProjectLine = line.StartsWith(@"Project(""{");
                    if (isProjectLine && line.Contains(@".iceproj"))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Routes the collection's change notifications to one callback: every add, remove, replace
        /// or invalidate notification calls it and reports S_OK.
        /// </summary>
        private class VsUICollectionChangeEventsListener : IVsUICollectionChangeEvents
        {
            private uint cookie;
            private IVsUICollection collection;
            private Action onItemsCollectionChange;

            public VsUICollectionChangeEventsListener(IVsUICollection collection, Action onItemsCollectionChange)
            {
                this.collection = collection;
                this.collection.AdviseCollectionChangeEvents(this, out this.cookie);
                this.onItemsCollectionChange = onItemsCollectionChange;
            }

            public int OnAfterItemAdded(IVsUICollection pCollection, uint nItem)
            {
                return this.OnItemsCollectionChange();
            }

            public int OnAfterItemRemoved(IVsUICollection pCollection, IVsUIDataSource pRemovedItem, uint nItem)
            {
                return this.OnItemsCollectionChange();
            }

            public int OnAfterItemReplaced(IVsUICollection pCollection, IVsUIDataSource pNewItem, IVsUIDataSource pOldItem, uint nItem)
            {
                return this.OnItemsCollectionChange();
            }

            public int OnInvalidateAllItems(IVsUICollection pCollection)
            {
                return this.OnItemsCollectionChange();
            }

            /// <summary>
            /// Unadvises only while a cookie is held, so a second call skips that step, and then
            /// drops the collection and callback references.
            /// </summary>
            public int Disconnect(IVsUISimpleDataSource pSource)
            {
                if (this.cookie > 0u)
                {
                    this.collection.UnadviseCollectionChangeEvents(this.cookie);
                    this.cookie = 0u;
                }

                this.collection = null;
                this.onItemsCollectionChange = null;

                return VSConstants.S_OK;
            }

            private int OnItemsCollectionChange()
            {
                this.onItemsCollectionChange();

                return VSConstants.S_OK;
            }
        }
    }
}
