// Stands in for Telerik.DynamicProxy.ProxyFactory: builds a class proxy that also implements the
// given interfaces and sends every call through the registered interceptors (Castle.Core does the work).
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.DynamicProxy;
using IInterceptor = Telerik.DynamicProxy.Abstraction.IInterceptor;

namespace Telerik.DynamicProxy
{
    public class ProxyFactory
    {
        private static readonly ProxyGenerator generator = new ProxyGenerator();

        private readonly Type target;
        private readonly List<Type> interfaces = new List<Type>();
        private readonly List<IInterceptor> interceptors = new List<IInterceptor>();

        public ProxyFactory(Type target)
        {
            this.target = target;
        }

        public Ctor CallingConstructor { get; set; }

        public void Implement(Type interfaceType)
        {
            this.interfaces.Add(interfaceType);
        }

        public void Register(IInterceptor interceptor)
        {
            this.interceptors.Add(interceptor);
        }

        public object Create()
        {
            var arguments = this.CallingConstructor != null ? this.CallingConstructor.Arguments : new object[0];
            var castleInterceptors = this.interceptors.Select(i => (Castle.DynamicProxy.IInterceptor)new InterceptorAdapter(i)).ToArray();
            return generator.CreateClassProxy(this.target, this.interfaces.ToArray(), ProxyGenerationOptions.Default, arguments, castleInterceptors);
        }

        private class InterceptorAdapter : Castle.DynamicProxy.IInterceptor
        {
            private readonly IInterceptor interceptor;

            public InterceptorAdapter(IInterceptor interceptor)
            {
                this.interceptor = interceptor;
            }

            public void Intercept(Castle.DynamicProxy.IInvocation invocation)
            {
                this.interceptor.Intercept(new Invocation(invocation));
            }
        }

        private class Invocation : Abstraction.IInvocation
        {
            private readonly Castle.DynamicProxy.IInvocation invocation;

            public Invocation(Castle.DynamicProxy.IInvocation invocation)
            {
                this.invocation = invocation;
            }

            public Abstraction.InvocationArgument[] Arguments
            {
                get { return this.invocation.Arguments.Select(a => new Abstraction.InvocationArgument(a)).ToArray(); }
            }

            public System.Reflection.MethodInfo Method
            {
                get { return this.invocation.Method; }
            }

            public object Target
            {
                get { return this.invocation.Proxy; }
            }

            public void SetReturn(object value)
            {
                this.invocation.ReturnValue = value;
            }

            public void Continue()
            {
                this.invocation.Proceed();
            }
        }
    }

    public class ProxyFactory<T> : ProxyFactory
    {
        public ProxyFactory()
            : base(typeof(T))
        {
        }
    }
}
