/*
 * Data contract for an application record from the transporter service, mapping field names such
 * as SKU Number and Version Number, spaces included, onto properties; AppleID is read as an
 * integer.
 */
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data.ITMSTransporterService
{
    [DataContract]
    public class Application
    {
        [DataMember(Name = "AppleID")]
        public int Id { get; set; }

        [DataMember(Name = "ReservedBundleIdentifier")]
        public string BundleIdentifier { get; set; }

        [DataMember(Name = "Application")]
        public string Name { get; set; }

        [DataMember(Name = "SKU Number")]
        public string Sku { get; set; }

        [DataMember(Name = "Version Number")]
        public string Version { get; set; }

        [DataMember(Name = "IconURL")]
        public string IconUri { get; set; }
    }
}
