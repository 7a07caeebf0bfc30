/*
 * Parameter attribute whose Binding always reports ParameterBinding.FromBody; one per parameter,
 * inherited by overriding methods.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public class FromBodyAttribute : ParameterBindingAttributeBase {
        public override ParameterBinding Binding {
            get { return ParameterBinding.FromBody; }
        }
    }
}
