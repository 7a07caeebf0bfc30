/*
 * Describes the scope of a live sync: project info, project metadata, a root file reference, and a
 * settable predicate that picks which files take part.
 */
using System;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface ILiveSyncContext
    {
        ApplicationProjectInfo ProjectInfo { get; }

        IProjectMetadata ProjectMetadata { get; }

        FileSystemReference RootReference { get; }

        Predicate<FileSystemReference> FileFilter { get; set; }
    }
}
