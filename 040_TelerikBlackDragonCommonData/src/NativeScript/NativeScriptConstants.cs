/*
 * Names of NativeScript files, folders and packages used to find project content.
 */
using System.IO;

namespace Telerik.BlackDragon.Common.Data.NativeScript
{
  public static class NativeScriptConstants
  {
    public const string NativeScriptResourceFolderName = "NativeScript";
    public const string NativeScriptJsonFileName = "NativeScript.json";
    public const string PackageJsonFileName = "package.json";
    public const string TnsCoreModulesPackageName = "tns-core-modules";
    public const string TnsModulesFolderName = "tns_modules";
    public const string TypingsFolderName = "typings";
    /// <summary>
    /// Path.Combine inserts the platform's directory separator, giving "app\tns_modules" on Windows
    /// and "app/tns_modules" elsewhere. These values are therefore computed at runtime as static
    /// readonly fields instead of constants.
    /// </summary>
    public static readonly string TnsModulesApplicationRelativePath = System.IO.Path.Combine("app", TnsModulesFolderName);
    public static readonly string TnsTypingsCoreModulesPath = System.IO.Path.Combine(TypingsFolderName, TnsCoreModulesPackageName);
  }
}
