/*
 * A workspace item that holds child workspace items, which lets folders nest inside a solution
 * tree.
 */
namespace Telerik.BlackDragon.Common.Data.ServerProjectService
{
    using System;

    public class SolutionFolderData : IWorkspaceItemData
    {
        public string Name { get; set; }

        public string Framework { get; set; }

        public Guid Guid { get; set; }

        public IWorkspaceItemData[] Items { get; set; }
    }
}
