namespace Telerik.BlackDragon.Common.Projects
{
    using System;
    using System.IO;

    /// <summary>
    /// The item type a file gets when it is added to a project file: TypeScript sources are
    /// compiled, every other file is content.
    /// </summary>
    public static class ItemTypesHelper
    {
        public static string GetItemType(string filePath)
        {
            var extension = Path.GetExtension(filePath);
            if (string.Equals(extension, ".ts", StringComparison.OrdinalIgnoreCase))
            {
                return BuildAction.TypeScriptCompile.GetDisplayName();
            }

            return BuildAction.Content.GetDisplayName();
        }
    }
}
