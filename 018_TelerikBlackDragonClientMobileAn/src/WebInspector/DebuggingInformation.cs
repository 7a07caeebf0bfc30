/*
 * Data contract for debugging information. The DataMember names fix the serialized keys; for
 * example, AndroidPackage maps to "Android-Package". Renaming a property therefore leaves the
 * serialized format unchanged.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector {
    [DataContract]
    internal class DebuggingInformation {
        [DataMember(Name = "Android-Package")]
        public string AndroidPackage { get; set; }

        [DataMember(Name = "Browser")]
        public string Browser { get; set; }

        [DataMember(Name = "Protocol-Version")]
        public string ProtocolVersion { get; set; }

        [DataMember(Name = "User-Agent")]
        public string UserAgent { get; set; }

        [DataMember(Name = "WebKit-Version")]
        public string WebKitVersion { get; set; }
    }
}
