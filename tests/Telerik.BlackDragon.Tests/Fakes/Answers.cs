using System;
using System.Reflection;
using Castle.DynamicProxy;

namespace Telerik.BlackDragon.Tests.Fakes
{
    /// <summary>
    /// A call made on a fake: the method and its arguments.
    /// </summary>
    internal class Call
    {
        private readonly IInvocation invocation;

        public Call(IInvocation invocation)
        {
            this.invocation = invocation;
        }

        public string MethodName => this.invocation.Method.Name;

        public MethodBase MethodBase => this.invocation.Method;

        public object GetArg(int index) => this.invocation.Arguments[index];
    }

    internal static class Answers
    {
        public static readonly ProxyGenerator Generator = new ProxyGenerator();
    }

    /// <summary>
    /// Answers every call of an interface with the value the function gives for the call (method name and arguments);
    /// where it gives null for a value type, the type's default.
    /// </summary>
    internal static class Answers<T>
        where T : class
    {
        public static T With(Func<Call, object> answer) => (T)Answers.Generator.CreateInterfaceProxyWithoutTarget(typeof(T), new Interceptor(answer));

        public static T Nothing() => With(call => null);

        private class Interceptor : IInterceptor
        {
            private readonly Func<Call, object> answer;

            public Interceptor(Func<Call, object> answer)
            {
                this.answer = answer;
            }

            public void Intercept(IInvocation invocation)
            {
                var type = invocation.Method.ReturnType;
                var value = this.answer(new Call(invocation));
                invocation.ReturnValue = value == null && type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : value;
            }
        }
    }
}
