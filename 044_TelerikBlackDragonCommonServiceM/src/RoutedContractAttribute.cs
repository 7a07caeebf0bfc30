/*
 * Data-free class marker, single-use and not inherited, that the reflection helpers look for.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class RoutedContractAttribute : Attribute {
	}
}
