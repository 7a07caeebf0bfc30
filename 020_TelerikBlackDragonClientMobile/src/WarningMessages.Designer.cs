namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Represents the main resource class providing access to strongly typed strings in the parent namespace.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class WarningMessages
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WarningMessages()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telerik.BlackDragon.Client.Mobile.WarningMessages", typeof(WarningMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Looks up a localized string similar to The version of your project with Id {1} or {0} is lower than the minumum version that can upgraded to support the new target framework. We recommend that you back-up your project and uncheck the &quot;Auto-migrate&quot; option in the &quot;Project Properties&quot;.
        /// </summary>
        public static string DeprecatedVersion {
            get {
                return ResourceManager.GetString("DeprecatedVersion", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Your project with Id {1} or {0} is automatically migrated to {2}. In certain cases, the migration might not be 100% complete because not all plugins are supproted in {2} migration. You can continue to use your project without any issues, but you will have to uninstall the unsupported project plugins manually.
        /// </summary>
        public static string PluginMigration {
            get {
                return ResourceManager.GetString("PluginMigration", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Your current SDK version {4} doesn&apos;t support the desired target framework {2} for projects with Id {1} or {0}. Please, update your SDK to support the desired target framework TargetFramework.
        /// </summary>
        public static string SdkVersion {
            get {
                return ResourceManager.GetString("SdkVersion", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to The project with Id {1} or {0} is targeting unsupported platform version {3}.
        /// </summary>
        public static string UnsupportedPlatform {
            get {
                return ResourceManager.GetString("UnsupportedPlatform", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Please note that the following projects with Ids {0} cannot be migrated to {3}:
        ///
        ///{1}
        ///
        ///Changing the target framework will prevent you from compiling and using them. Would you like to continue?.
        /// </summary>
        public static string UnsupportedPlural {
            get {
                return ResourceManager.GetString("UnsupportedPlural", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Please note that the project with Id {1} or {0} cannot be migrated to {2}.
        ///
        ///Changing the target framework will prevent you from compiling and using it. Would you like to continue?.
        /// </summary>
        public static string UnsupportedSingle {
            get {
                return ResourceManager.GetString("UnsupportedSingle", resourceCulture);
            }
        }
    }
}
