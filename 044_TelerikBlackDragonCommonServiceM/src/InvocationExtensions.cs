/*
 * Turns an intercepted proxy call into data: a name-to-value map of its arguments, and a dynamic
 * object holding that map with the method name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using Telerik.DynamicProxy;
using Telerik.DynamicProxy.Abstraction;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class InvocationExtensions {
	public static IDictionary<string, object> GetArguments(this IInvocation invocation) {
		// Zip pairs each parameter with the argument at the same position and stops at the shorter
		// sequence; each argument's Value becomes the entry.
		return invocation.Method.GetParameters()
			.Zip(invocation.Arguments, (parameterInfo, argument) => new {
				ParameterName = parameterInfo.Name,
				argument.Value
			}).ToDictionary(pair => pair.ParameterName, pair => pair.Value);
	}

	public static object GetOperationDescriptor(this IInvocation invocation) {
		dynamic operationDescriptor = new ExpandoObject();
		operationDescriptor.Arguments = invocation.GetArguments();
		operationDescriptor.MethodName = invocation.Method.Name;
		return operationDescriptor;
	}
}
