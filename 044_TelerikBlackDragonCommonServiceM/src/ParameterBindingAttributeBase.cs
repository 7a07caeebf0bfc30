/*
 * Abstract base whose subclasses report a ParameterBinding through the Binding property.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
	public abstract class ParameterBindingAttributeBase : Attribute {
		public abstract ParameterBinding Binding { get; }
	}
}
