namespace Telerik.BlackDragon.Client.Mobile.Properties
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telerik.BlackDragon.Client.Mobile.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string BuildErrors
        {
            get
            {
                return ResourceManager.GetString("BuildErrors", resourceCulture);
            }
        }

        public static string BuildFailed
        {
            get
            {
                return ResourceManager.GetString("BuildFailed", resourceCulture);
            }
        }

        public static string CopyCompleted
        {
            get
            {
                return ResourceManager.GetString("CopyCompleted", resourceCulture);
            }
        }

        public static string CopyFailed
        {
            get
            {
                return ResourceManager.GetString("CopyFailed", resourceCulture);
            }
        }

        public static string CreateCompleted
        {
            get
            {
                return ResourceManager.GetString("CreateCompleted", resourceCulture);
            }
        }

        public static string CreateFailed
        {
            get
            {
                return ResourceManager.GetString("CreateFailed", resourceCulture);
            }
        }

        public static string DeleteCompleted
        {
            get
            {
                return ResourceManager.GetString("DeleteCompleted", resourceCulture);
            }
        }

        public static string DeleteFailed
        {
            get
            {
                return ResourceManager.GetString("DeleteFailed", resourceCulture);
            }
        }

        public static string DevToolsCachingMessage
        {
            get
            {
                return ResourceManager.GetString("DevToolsCachingMessage", resourceCulture);
            }
        }

        public static string MoveCompleted
        {
            get
            {
                return ResourceManager.GetString("MoveCompleted", resourceCulture);
            }
        }

        public static string MoveFailed
        {
            get
            {
                return ResourceManager.GetString("MoveFailed", resourceCulture);
            }
        }

        public static string NewPluginVersionTag
        {
            get
            {
                return ResourceManager.GetString("NewPluginVersionTag", resourceCulture);
            }
        }

        public static string NewPluginVersionTagTooltip
        {
            get
            {
                return ResourceManager.GetString("NewPluginVersionTagTooltip", resourceCulture);
            }
        }

        public static string RenameCompleted
        {
            get
            {
                return ResourceManager.GetString("RenameCompleted", resourceCulture);
            }
        }

        public static string RenameFailed
        {
            get
            {
                return ResourceManager.GetString("RenameFailed", resourceCulture);
            }
        }

        public static string SaveCompleted
        {
            get
            {
                return ResourceManager.GetString("SaveCompleted", resourceCulture);
            }
        }

        public static string SaveFailed
        {
            get
            {
                return ResourceManager.GetString("SaveFailed", resourceCulture);
            }
        }

        public static string StorageAttached
        {
            get
            {
                return ResourceManager.GetString("StorageAttached", resourceCulture);
            }
        }

        public static string StorageDetached
        {
            get
            {
                return ResourceManager.GetString("StorageDetached", resourceCulture);
            }
        }
    }
}
