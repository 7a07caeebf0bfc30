/*
 * Instead of running a proxied contract call, stores its method and arguments on the proxy, which
 * is a RuntimeOperationInfo.
 */
using System;
using Telerik.DynamicProxy.Abstraction;

namespace Telerik.BlackDragon.Client.ServerClient
{
    public class ServiceOperationInterceptor : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            var target = (RuntimeOperationInfo)invocation.Target;

            var returnType = invocation.Method.ReturnType;
            // Value-type results get a default, for example 0 for int, so the proxy call has
            // something to return. Void and reference-type results are left unset.
            if (returnType.IsValueType && typeof(void) != returnType)
            {
                invocation.SetReturn(Activator.CreateInstance(returnType));
            }

            target.Parameters = invocation.GetArguments();
            target.MethodInfo = invocation.Method;
        }
    }
}
