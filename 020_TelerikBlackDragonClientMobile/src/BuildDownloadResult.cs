/*
 * Pairs a build result item with the local file path it was saved to; the constructor fixes both
 * values.
 */
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile
{
    public class BuildDownloadResult
    {
        public TaskItemData BuildItem { get; private set; }
        public string LocalPath { get; private set; }

        public BuildDownloadResult(TaskItemData buildItem, string localPath)
        {
            this.BuildItem = buildItem;
            this.LocalPath = localPath;
        }
    }
}
