/*
 * Method timeout attribute preset to Timeouts.Infinite, taking no arguments and inherited by
 * overriding methods.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class NoTimeoutAttribute : TimeoutAttribute {
        public NoTimeoutAttribute()
            : base(Timeouts.Infinite) { }
    }
}
