/*
 * Maps Everlive object kinds and field data types to image file names, and both tables are filled
 * once in the static constructor. Each GetImageUri overload does a plain dictionary indexer
 * lookup, so a value with no entry throws KeyNotFoundException instead of falling back to a
 * default image.
 */
using System.Collections.Generic;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive
{
	static class EverliveResources
	{
		static readonly IDictionary<ObjectKind, string> objectKindImageUris;
		static readonly IDictionary<FieldDataType, string> dataTypeImageUris;

		static EverliveResources()
		{
			// Only SystemType and Table have entries; for example, GetImageUri(ObjectKind.Table)
			// returns Type.png.
			objectKindImageUris = new Dictionary<ObjectKind, string>
			{
				{ ObjectKind.SystemType, "System.png" },
				{ ObjectKind.Table, "Type.png" }
			};

			// FieldDataType.Unknown has its own entry, Unknown.png, so it resolves like any other
			// listed type.
			dataTypeImageUris = new Dictionary<FieldDataType, string>
			{
				{ FieldDataType.Date, "Date.png" },
				{ FieldDataType.File, "File.png" },
				{ FieldDataType.GeoPoint, "Location.png" },
				{ FieldDataType.Number, "Number.png" },
				{ FieldDataType.Object, "Object.png" },
				{ FieldDataType.RelatedData, "Relation.png" },
				{ FieldDataType.Text, "Text.png" },
				{ FieldDataType.Unknown, "Unknown.png" },
				{ FieldDataType.YesNo, "YesNo.png" }
			};
		}

		public static string GetImageUri(ObjectKind objectKind)
		{
			return objectKindImageUris[objectKind];
		}

		public static string GetImageUri(FieldDataType dataType)
		{
			return dataTypeImageUris[dataType];
		}
	}
}
