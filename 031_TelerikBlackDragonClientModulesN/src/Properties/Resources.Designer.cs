namespace Telerik.BlackDragon.Client.Modules.NativeScript.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The strings of Resources.resx beside this file.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                return resourceManager ?? (resourceManager = new ResourceManager("Telerik.BlackDragon.Client.Modules.NativeScript.Properties.Resources", typeof(Resources).Assembly));
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string NativeScriptVersionDeprecatedWarning => ResourceManager.GetString("NativeScriptVersionDeprecatedWarning", Culture);

        internal static string NativeScriptVersionNotSupportedWarning => ResourceManager.GetString("NativeScriptVersionNotSupportedWarning", Culture);

        internal static string TnsModulesMigrationInvalidPackageJsonWarningFormat => ResourceManager.GetString("TnsModulesMigrationInvalidPackageJsonWarningFormat", Culture);
    }
}
