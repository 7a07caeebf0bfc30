/*
 * Top-level response contract for a bird's-eye metadata request. It carries the status code and
 * description, the authentication result, attribution text, error details and a trace id. The
 * metadata itself sits two levels down, inside ResourceSets and then each set's Resources.
 */
using System.Runtime.Serialization;

namespace Telerik.Windows.Controls.Map
{
	[DataContract]
	public class BirdseyeMetadataResponse
	{
		[DataMember(Name = "authenticationResultCode")]
		public string AuthenticationResultCode { get; set; }

		[DataMember(Name = "brandLogoUri")]
		public string BrandLogoUri { get; set; }

		[DataMember(Name = "copyright")]
		public string Copyright { get; set; }

		[DataMember(Name = "errorDetails")]
		public string[] ErrorDetails { get; set; }

		[DataMember(Name = "resourceSets")]
		public BirdseyeMetadataResourceSet[] ResourceSets { get; set; }

		[DataMember(Name = "statusCode")]
		public int StatusCode { get; set; }

		[DataMember(Name = "statusDescription")]
		public string StatusDescription { get; set; }

		[DataMember(Name = "traceId")]
		public string TraceId { get; set; }
	}
}
