/*
 * Data-free method marker, allowed once per method, carrying nothing of its own.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class PureAttribute : Attribute {
		// http://en.wikipedia.org/wiki/Pure_function
    }
}
