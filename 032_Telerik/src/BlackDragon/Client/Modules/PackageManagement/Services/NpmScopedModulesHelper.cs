/*
 * Formats npm scoped module names as @scope/name, either with the slash percent-encoded as %2F for
 * registry searches or left plain for installing.
 */
namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
    public static class NpmScopedModulesHelper
    {
        private const string NpmRegistryScopedModuleSearchablePattern = "@{0}%2F{1}";
        private const string NpmScopedModuleInstallablePattern = "@{0}/{1}";

        public static string ConstructNpmSearchableModuleName(string scope, string name)
        {
            return string.Format(NpmRegistryScopedModuleSearchablePattern, scope, name);
        }

        public static string ConstructNpmInstallableModuleName(string scope, string name)
        {
            return string.Format(NpmScopedModuleInstallablePattern, scope, name);
        }
    }
}
