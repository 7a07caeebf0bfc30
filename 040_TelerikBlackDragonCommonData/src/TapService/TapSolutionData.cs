namespace Telerik.BlackDragon.Common.Data.TapService
{
    using System.Runtime.Serialization;

    /// <summary>
    /// An application (solution) of an account as the platform lists it; field names are lowercase on the wire.
    /// </summary>
    [DataContract]
    public class TapSolutionData
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }
    }
}
