/*
 * Wraps an MSBuild item so that its location on disk and its path inside the project can differ.
 * The item spec gives the source path, and Link metadata, when present, gives the project path.
 */
using Microsoft.Build.Framework;

namespace Telerik.BlackDragon.Client.Build
{
    public sealed class SourceFile
    {
        private readonly string sourceRelativePath;

        public SourceFile(ITaskItem taskItem)
        {
            // sourceRelativePath = @"test\test.txt"
            this.sourceRelativePath = taskItem.ItemSpec;

            // projectRelativePath = @"test\test.txt" or
            // projectRelativePath = @"site1\test.txt" if "Add as link" is selected in VS
            this.ProjectRelativePath = taskItem.GetMetadata("Link");

            // MSBuild returns an empty string for missing metadata, so an item without a link uses
            // its item spec.
            if (string.IsNullOrEmpty(this.ProjectRelativePath))
            {
                this.ProjectRelativePath = this.sourceRelativePath;
            }
        }

        public string ProjectRelativePath { get; private set; }

        /// <summary>
        /// Combines the root with the item spec, not the link. For example, root "src" gives
        /// "src\test\test.txt".
        /// </summary>
        public string GetSourcePath(string root)
        {
            return System.IO.Path.Combine(root, this.sourceRelativePath);
        }
    }
}
