// Stands in for Telerik.DynamicProxy.Abstraction.IInvocation: one call made on a proxy. Continue runs
// the proxied class's own member; without it the call returns what SetReturn gave (or nothing).
using System.Reflection;

namespace Telerik.DynamicProxy.Abstraction
{
    public interface IInvocation
    {
        InvocationArgument[] Arguments { get; }

        MethodInfo Method { get; }

        object Target { get; }

        void SetReturn(object value);

        void Continue();
    }
}
