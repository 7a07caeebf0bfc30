/*
 * Bird's-eye imagery metadata contract that adds the view orientation and the tile counts along X
 * and Y to the shared imagery metadata fields. Keys map to the lower-camel-case names in the
 * payload.
 */
using System.Runtime.Serialization;

namespace Telerik.Windows.Controls.Map
{
	[DataContract(Namespace = "http://schemas.microsoft.com/search/local/ws/rest/v1", Name = "BirdseyeMetadata")]
	public class BirdseyeMetadata : ImageryMetadata
	{
		[DataMember(Name = "orientation")]
		public double Orientation { get; set; }

		[DataMember(Name = "tilesX")]
		public int TilesX { get; set; }

		[DataMember(Name = "tilesY")]
		public int TilesY { get; set; }
	}
}
