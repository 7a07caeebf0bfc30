/*
 * Routes calls made on a proxy whose target is a ProxyBase<T>. Methods declared on ProxyBase<T>
 * itself run normally. Any other call is turned into an operation descriptor and passed to
 * SendAsync, along with a TaskCompletionSource built to match the method's Task return type, and
 * that source's Task becomes the call's result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telerik.DynamicProxy.Abstraction;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Duplex
{
    public class OperationDescriptorInterceptor<T> : IInterceptor
    {
        public virtual void Intercept(IInvocation invocation)
        {
            if (typeof(ProxyBase<T>).IsAssignableFrom(invocation.Method.DeclaringType))
            {
                invocation.Continue();
                return;
            }

            var proxy = (ProxyBase<T>)invocation.Target;
            // It is dynamic so that tcs.Task binds to whichever TaskCompletionSource<> was built.
            // It is null for void methods, which leave the return unset.
            dynamic tcs = GetTaskCompletionSource(invocation);
            proxy.SendAsync(invocation.GetOperationDescriptor(), tcs);
            if (tcs != null)
            {
                invocation.SetReturn(tcs.Task);
            }
        }

        private static object GetTaskCompletionSource(IInvocation invocation)
        {
            if (invocation.Method.ReturnType == null || invocation.Method.ReturnType == typeof(void))
            {
                return null;
            }

            if (typeof(Task).IsAssignableFrom(invocation.Method.ReturnType))
            {
                // For example, Task<int> yields int, while a plain Task has no generic argument
                // and falls back to object.
                var valueType = invocation.Method.ReturnType.GetGenericArguments().SingleOrDefault();
                if (valueType == null)
                {
                    valueType = typeof (object);
                }

                var type = typeof(TaskCompletionSource<>).MakeGenericType(valueType);

                return Activator.CreateInstance(type);
            }

            // Any return type that is neither void nor a Task is rejected.
            throw new InvalidOperationException(string.Format("Unsupported Return Type: {0}", invocation.Method.ReturnType));
        }
    }
}
