/*
 * Carries what a live sync needs: the project info, the project metadata and the root file
 * reference, all fixed at construction. It also holds a file filter that callers can set or swap
 * at any time.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using System;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.IO;

    public class LiveSyncContext : ILiveSyncContext
    {
        private readonly ApplicationProjectInfo projectInfo;
        private readonly IProjectMetadata projectMetadata;
        private readonly FileSystemReference rootReference;

        public ApplicationProjectInfo ProjectInfo
        {
            get
            {
                return this.projectInfo;
            }
        }

        public IProjectMetadata ProjectMetadata
        {
            get
            {
                return this.projectMetadata;
            }
        }

        public FileSystemReference RootReference
        {
            get
            {
                return this.rootReference;
            }
        }

        /// <summary>
        /// The constructor never sets it, so it is null until assigned.
        /// </summary>
        public Predicate<Telerik.BlackDragon.Common.IO.FileSystemReference> FileFilter
        { get; set; }

        /// <summary>
        /// Stores the arguments as given, with no null checks.
        /// </summary>
        public LiveSyncContext(ApplicationProjectInfo projectInfo, IProjectMetadata projectMetadata, FileSystemReference rootReference)
        {
            this.projectInfo = projectInfo;
            this.projectMetadata = projectMetadata;
            this.rootReference = rootReference;
        }
    }
}
