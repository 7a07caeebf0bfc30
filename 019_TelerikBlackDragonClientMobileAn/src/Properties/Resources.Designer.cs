namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Telerik.BlackDragon.Client.Mobile.Android.Emulator.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        public static string EmulatorIsAlreadyRunning {
            get {
                return ResourceManager.GetString("EmulatorIsAlreadyRunning", resourceCulture);
            }
        }
        public static string LaunchEmulatorManagerText {
            get {
                return ResourceManager.GetString("LaunchEmulatorManagerText", resourceCulture);
            }
        }
        public static string LaunchEmulatorManagerToolTip {
            get {
                return ResourceManager.GetString("LaunchEmulatorManagerToolTip", resourceCulture);
            }
        }
        public static string LaunchEmulatorText {
            get {
                return ResourceManager.GetString("LaunchEmulatorText", resourceCulture);
            }
        }
        public static string LaunchEmulatorToolTip {
            get {
                return ResourceManager.GetString("LaunchEmulatorToolTip", resourceCulture);
            }
        }
        public static string SelectVirtualDevicePageTitle {
            get {
                return ResourceManager.GetString("SelectVirtualDevicePageTitle", resourceCulture);
            }
        }
    }
}
