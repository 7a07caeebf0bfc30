/*
 * Data-free class marker, applied once per class and not inherited.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class MessageAsReasonAttribute : Attribute {
	}
}
