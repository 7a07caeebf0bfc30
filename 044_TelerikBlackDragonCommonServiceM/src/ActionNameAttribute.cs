/*
 * Marks a method with one read-only string name, set by the constructor; one per method and
 * inherited by overrides.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ActionNameAttribute : Attribute {
        public string Name { get; private set; }

        public ActionNameAttribute(string name) {
            this.Name = name;
        }
    }
}
