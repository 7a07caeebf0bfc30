/*
 * Finds out which contract method a delegate calls, without contacting a service. On each call, a
 * dynamic proxy that implements the contract and derives from RuntimeOperationInfo is created from
 * a factory cached per contract type. Running the delegate against that proxy lets
 * ServiceOperationInterceptor store the method and arguments on the proxy itself, which is then
 * returned as the result.
 */
using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using Telerik.DynamicProxy;

namespace Telerik.BlackDragon.Client.ServerClient
{
    public static class RuntimeOperationInfoBuilder
    {
        private static readonly ConcurrentDictionary<Type, Lazy<ProxyFactory>> proxyFactories = new ConcurrentDictionary<Type, Lazy<ProxyFactory>>();

        public static RuntimeOperationInfo GetRuntimeOperationInfo<TServiceContract>(Action<TServiceContract> action)
        {
            dynamic proxyFactory = proxyFactories.GetOrAddSafe(typeof(TServiceContract), GetProxyFactory<TServiceContract>);
            var operationInterceptor = proxyFactory.Create();

            // If the action calls several contract methods, each call overwrites the record, so
            // only the last one is returned.
            action(operationInterceptor);

            var runtimeOperationInfo = (RuntimeOperationInfo)operationInterceptor;
            return runtimeOperationInfo;
        }

        private static ProxyFactory GetProxyFactory<TServiceContract>(Type type)
        {
            var serviceOperationInterceptor = new ServiceOperationInterceptor();
            var proxyFactory = new ProxyFactory<RuntimeOperationInfo>();

            proxyFactory.Register(serviceOperationInterceptor);
            proxyFactory.CallingConstructor = new Ctor();
            proxyFactory.Implement(typeof(TServiceContract));

            return proxyFactory;
        }
    }
}
