/*
 * Shared key names, an application type name and the default workspace id, kept in one place so
 * that callers use identical values.
 */
using System;

namespace Telerik.BlackDragon.Common.Data
{
    public static class TapConstants
    {
        public const string TapWorkspace = "workspace";
        public const string TapWorkspaceId = "workspaceId";
        public const string TapAccountId = "accountId";
        public const string TapSolutionIsShared = "isShared";

        public const string AppBuilderApplicationType = "appbuilder";

        public static readonly Guid DefaultWorkspaceId = Guid.Empty;
    }
}
