/*
 * Turns the properties TypeDescriptor reports for a type into ItemPropertyInfo objects, lazily one
 * per descriptor, and from them into ItemPropertyDefinitions. The filter variant keeps only
 * properties whose ShouldGenerateFilter is true, sorts them with ItemPropertyInfoOrderComparer,
 * and materializes the result as a list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Telerik.Windows.Controls.Data.DataFilter;
using Telerik.Windows.Data;
namespace Telerik.Windows.Controls.Data
{
	public static class TypeExtensions
	{
		public static IEnumerable<ItemPropertyInfo> ToItemProperties(this Type source)
		{
			PropertyDescriptorCollection props = TypeDescriptor.GetProperties(source);
			foreach (PropertyDescriptor prop in props)
			{
				yield return prop.ToItemProperty();
			}
		}
		public static IEnumerable<ItemPropertyDefinition> ToItemPropertyDefinitions(this Type source)
		{
			return source.ToItemProperties().ToItemPropertyDefinitions();
		}
		public static IList<ItemPropertyDefinition> ToOrderedAutoGenerateFilterItemPropertyDefinitions(this Type source)
		{
			return source.ToItemProperties()
				.Where(ipi => ipi.ShouldGenerateFilter())
				.OrderBy(ipi => ipi, ItemPropertyInfoOrderComparer.Instance)
				.ToItemPropertyDefinitions().ToList<ItemPropertyDefinition>();
		}
	}
}
