namespace Telerik.BlackDragon.Common.Helpers
{
    using System;
    using Telerik.BlackDragon.Common.IO;

    /// <summary>
    /// Tells the files that hold ignore patterns (".abignore", ".debug.abignore",
    /// ".liveSync.abignore" …) from the other files of a project.
    /// </summary>
    public static class FileFilterHelper
    {
        private const string FilterFileExtension = ".abignore";

        public static bool IsFilterReference(FileSystemReference reference)
        {
            return !reference.IsDirectory && reference.FileName.EndsWith(FilterFileExtension, StringComparison.OrdinalIgnoreCase);
        }
    }
}
