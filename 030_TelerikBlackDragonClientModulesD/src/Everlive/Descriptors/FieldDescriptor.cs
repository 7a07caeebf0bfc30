/*
 * Presents SDK field metadata as Name, Title and Type, ordered one to three by Display attributes.
 * Values are read from the wrapped field on each access, and CreateFrom wraps a whole sequence
 * lazily.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Descriptors
{
	public class FieldDescriptor
	{
		readonly Field fieldMetadata;
		
		[Display(Name = "Name", Order = 1)]
		public string Name
		{
			get
			{
				return fieldMetadata.Name;
			}
		}

		[Display(Name = "Title", Order = 2)]
		public string Title
		{
			get
			{
				return fieldMetadata.Title;
			}
		}

		[Display(Name = "Type", Order = 3)]
		public string Type
		{
			get
			{
				// The data type is turned into text with ToString, so it is shown by its enum
				// member name, such as Number or GeoPoint.
				return fieldMetadata.DataType.ToString();
			}
		}

		public FieldDescriptor(Field fieldMetadata)
		{
			this.fieldMetadata = fieldMetadata;
		}

		public static IEnumerable<FieldDescriptor> CreateFrom(IEnumerable<Field> fieldCollection)
		{
			return fieldCollection.Select(fieldMetadata => new FieldDescriptor(fieldMetadata));
		}
	}
}
