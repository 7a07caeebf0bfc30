/*
 * Marker attribute with no members, allowed on methods only.
 */
using System;

namespace Telerik.Javascript
{
	[AttributeUsage(AttributeTargets.Method)]
	public class ManagedOnlyAttribute : Attribute
	{
	}
}
