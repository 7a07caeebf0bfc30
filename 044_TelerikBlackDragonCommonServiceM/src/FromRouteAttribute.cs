/*
 * Parameter attribute whose Binding always reports ParameterBinding.FromRoute; one per parameter,
 * inherited by overriding methods.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public class FromRouteAttribute : ParameterBindingAttributeBase {
        override public ParameterBinding Binding {
            get { return ParameterBinding.FromRoute; }
        }
    }
}
