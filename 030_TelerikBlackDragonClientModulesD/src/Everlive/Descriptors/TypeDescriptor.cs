/*
 * Presents SDK content type metadata as Name, Title and Kind, ordered one to three by Display
 * attributes. Each value is read from the wrapped object on access, and CreateFrom maps a sequence
 * of types lazily.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Descriptors
{
	public class TypeDescriptor
	{
		readonly ContentType typeMetadata;

		[Display(Name = "Name", Order = 1)]
		public string Name
		{
			get
			{
				return typeMetadata.Name;
			}
		}

		[Display(Name = "Title", Order = 2)]
		public string Title
		{
			get
			{
				return typeMetadata.Title;
			}
		}

		[Display(Name = "Kind", Order = 3)]
		public string Kind
		{
			get
			{
				// Kind is turned into text with ToString for display, rather than exposed as its
				// own type.
				return typeMetadata.Kind.ToString();
			}
		}

		public TypeDescriptor(ContentType typeMetadata)
		{
			this.typeMetadata = typeMetadata;
		}

		public static IEnumerable<TypeDescriptor> CreateFrom(IEnumerable<ContentType> typeCollection)
		{
			return typeCollection.Select(typeMetadata => new TypeDescriptor(typeMetadata));
		}
	}
}
