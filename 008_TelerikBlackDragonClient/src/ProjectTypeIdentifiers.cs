using System;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Project type GUIDs, the same as the GUIDs of the project factories that create each type.
    /// </summary>
    public static class ProjectTypeIdentifiers
    {
        public static readonly Guid CordovaProjectTypeGuid = new Guid("070bcb52-5a75-4f8c-a973-144af0eafcc9");

        public static readonly Guid NativeScriptProjectTypeGuid = new Guid("f0a65104-d4f4-4012-b799-f612d75820f6");
    }
}
