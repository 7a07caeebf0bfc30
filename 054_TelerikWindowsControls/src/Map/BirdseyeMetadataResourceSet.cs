/*
 * Resource set whose resources deserialize as bird's-eye metadata; KnownType lets the serializer
 * accept that derived contract.
 */
using System.Runtime.Serialization;

namespace Telerik.Windows.Controls.Map
{
	[DataContract]
	[KnownType(typeof(BirdseyeMetadata))]
	public class BirdseyeMetadataResourceSet
	{
		[DataMember(Name = "estimatedTotal")]
		public long EstimatedTotal { get; set; }

		[DataMember(Name = "resources")]
		public BirdseyeMetadata[] Resources { get; set; }
	}
}
