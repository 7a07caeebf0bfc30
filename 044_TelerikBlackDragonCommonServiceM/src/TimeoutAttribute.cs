/*
 * Per-method timeout, inherited by overrides, given either as whole seconds or as a TimeSpan; 30
 * seconds becomes a 00:00:30 TimeSpan.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class TimeoutAttribute : Attribute {
        public TimeSpan Timeout { get; private set; }

        public TimeoutAttribute(int seconds) {
            this.Timeout = TimeSpan.FromSeconds(seconds);
        }

        public TimeoutAttribute(TimeSpan timeout) {
            this.Timeout = timeout;
        }
    }
}
