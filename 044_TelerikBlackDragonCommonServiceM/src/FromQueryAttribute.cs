/*
 * Parameter attribute whose Binding always reports ParameterBinding.FromQuery; one per parameter,
 * inherited by overriding methods.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public class FromQueryAttribute : ParameterBindingAttributeBase {
        override public ParameterBinding Binding {
            get { return ParameterBinding.FromQuery; }
        }
    }
}
