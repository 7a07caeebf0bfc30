/*
 * Creates a runtime proxy of type TProxy that also implements TProxyInterface and has an
 * OperationDescriptorInterceptor registered for the target type. The TProxy constructor is invoked
 * with the supplied arguments.
 */
using System.Runtime.ExceptionServices;
using Telerik.DynamicProxy;

namespace Telerik.BlackDragon.Common.ServiceModel.Http.Duplex
{
    public static class DynamicProxyFactory
    {
        public static TProxyInterface CreateProxy<TProxy, TProxyInterface, TTargetObject>(params object[] proxyConstructorArguments)
            where TProxy : ProxyBase<TTargetObject>
        {
            var proxyFactory = new ProxyFactory(typeof(TProxy));
            proxyFactory.Implement(typeof(TProxyInterface));
            proxyFactory.Register(new OperationDescriptorInterceptor<TTargetObject>());
            // The given arguments select which TProxy constructor runs.
            proxyFactory.CallingConstructor = new Ctor(proxyConstructorArguments);
            return (TProxyInterface)proxyFactory.Create();
        }
    }
}
