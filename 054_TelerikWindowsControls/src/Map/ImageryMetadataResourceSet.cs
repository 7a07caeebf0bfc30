/*
 * Resource set whose resources deserialize as imagery metadata; KnownType registers that contract
 * with the serializer.
 */
using System.Runtime.Serialization;

namespace Telerik.Windows.Controls.Map
{
	[DataContract]
	[KnownType(typeof(ImageryMetadata))]
	public class ImageryMetadataResourceSet
	{
		[DataMember(Name = "estimatedTotal")]
		public long EstimatedTotal { get; set; }

		[DataMember(Name = "resources")]
		public ImageryMetadata[] Resources { get; set; }
	}
}
