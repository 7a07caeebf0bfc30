namespace Telerik.BlackDragon.Client.Mobile.iOS.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telerik.BlackDragon.Client.Mobile.iOS.Properties.Resources", typeof(Resources).Assembly);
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

        public static string ApplicationIdentifierMismatch
        {
            get
            {
                return ResourceManager.GetString("ApplicationIdentifierMismatch", resourceCulture);
            }
        }

        public static string ApplicationNotFoundError
        {
            get
            {
                return ResourceManager.GetString("ApplicationNotFoundError", resourceCulture);
            }
        }

        public static string CordovaRequiresHigherOSVersion
        {
            get
            {
                return ResourceManager.GetString("CordovaRequiresHigherOSVersion", resourceCulture);
            }
        }

        public static string DefaultBusyMessage
        {
            get
            {
                return ResourceManager.GetString("DefaultBusyMessage", resourceCulture);
            }
        }

        public static string DeleteBusyMessage
        {
            get
            {
                return ResourceManager.GetString("DeleteBusyMessage", resourceCulture);
            }
        }

        public static string DeletingProvisionCaption
        {
            get
            {
                return ResourceManager.GetString("DeletingProvisionCaption", resourceCulture);
            }
        }

        public static string DeletingProvisionFailedCaption
        {
            get
            {
                return ResourceManager.GetString("DeletingProvisionFailedCaption", resourceCulture);
            }
        }

        public static string DeletingProvisionFailedMessage
        {
            get
            {
                return ResourceManager.GetString("DeletingProvisionFailedMessage", resourceCulture);
            }
        }

        public static string DeletingProvisionMessage
        {
            get
            {
                return ResourceManager.GetString("DeletingProvisionMessage", resourceCulture);
            }
        }

        public static string DeviceNotIncludedInProvision
        {
            get
            {
                return ResourceManager.GetString("DeviceNotIncludedInProvision", resourceCulture);
            }
        }

        public static string DuplicateProvisionCaption
        {
            get
            {
                return ResourceManager.GetString("DuplicateProvisionCaption", resourceCulture);
            }
        }

        public static string DuplicateProvisionMessage
        {
            get
            {
                return ResourceManager.GetString("DuplicateProvisionMessage", resourceCulture);
            }
        }

        public static string ExpiredCertificateMessage
        {
            get
            {
                return ResourceManager.GetString("ExpiredCertificateMessage", resourceCulture);
            }
        }

        public static string ExpiredProvisionCaption
        {
            get
            {
                return ResourceManager.GetString("ExpiredProvisionCaption", resourceCulture);
            }
        }

        public static string ExpiredProvisionMessage
        {
            get
            {
                return ResourceManager.GetString("ExpiredProvisionMessage", resourceCulture);
            }
        }

        public static string ExpiredProvisionMessage1
        {
            get
            {
                return ResourceManager.GetString("ExpiredProvisionMessage1", resourceCulture);
            }
        }

        public static string ImportBusyMessage
        {
            get
            {
                return ResourceManager.GetString("ImportBusyMessage", resourceCulture);
            }
        }

        public static string ImportingExpiredProvisionMessage
        {
            get
            {
                return ResourceManager.GetString("ImportingExpiredProvisionMessage", resourceCulture);
            }
        }

        public static string InvalidProvisionCaption
        {
            get
            {
                return ResourceManager.GetString("InvalidProvisionCaption", resourceCulture);
            }
        }

        public static string InvalidProvisionMessage
        {
            get
            {
                return ResourceManager.GetString("InvalidProvisionMessage", resourceCulture);
            }
        }

        public static string IonApplicationNotFoundError
        {
            get
            {
                return ResourceManager.GetString("IonApplicationNotFoundError", resourceCulture);
            }
        }

        public static string IonApplicationNotSupportedError
        {
            get
            {
                return ResourceManager.GetString("IonApplicationNotSupportedError", resourceCulture);
            }
        }

        public static string MissingCertificateMessage
        {
            get
            {
                return ResourceManager.GetString("MissingCertificateMessage", resourceCulture);
            }
        }

        public static string MissingiTunesConnectRecordMessage
        {
            get
            {
                return ResourceManager.GetString("MissingiTunesConnectRecordMessage", resourceCulture);
            }
        }

        public static string MissingProvisionMessage
        {
            get
            {
                return ResourceManager.GetString("MissingProvisionMessage", resourceCulture);
            }
        }

        public static string Platform
        {
            get
            {
                return ResourceManager.GetString("Platform", resourceCulture);
            }
        }

        public static string ProvisionImportingFailedCaption
        {
            get
            {
                return ResourceManager.GetString("ProvisionImportingFailedCaption", resourceCulture);
            }
        }

        public static string ProvisionImportingFailedMessage
        {
            get
            {
                return ResourceManager.GetString("ProvisionImportingFailedMessage", resourceCulture);
            }
        }
    }
}
