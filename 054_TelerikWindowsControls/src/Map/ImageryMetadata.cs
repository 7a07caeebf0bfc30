/*
 * Imagery metadata contract holding the image URL template with its subdomains, the tile image
 * size, the zoom range and the capture date span. The explicit contract name and namespace match
 * the ones on BirdseyeMetadata, which derives from this class.
 */
using System;
using System.Runtime.Serialization;

namespace Telerik.Windows.Controls.Map
{
	[DataContract(Namespace = "http://schemas.microsoft.com/search/local/ws/rest/v1", Name = "ImageryMetadata")]
	public class ImageryMetadata
	{
		[DataMember(Name = "imageHeight")]
		public int ImageHeight { get; set; }

		[DataMember(Name = "imageUrl")]
		public string ImageUrl { get; set; }

		[DataMember(Name = "imageUrlSubdomains")]
		public string[] ImageUrlSubdomains { get; set; }

		[DataMember(Name = "imageWidth")]
		public int ImageWidth { get; set; }

		/// <summary>
		/// Nullable, so the capture dates can be held as null instead of a default DateTime.
		/// </summary>
		[DataMember(Name = "vintageEnd")]
		public DateTime? VintageEnd { get; set; }

		[DataMember(Name = "vintageStart")]
		public DateTime? VintageStart { get; set; }

		[DataMember(Name = "zoomMax")]
		public int ZoomMax { get; set; }

		[DataMember(Name = "zoomMin")]
		public int ZoomMin { get; set; }
	}
}
