using System;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Telerik.BlackDragon.Tests.Fakes
{
    /// <summary>
    /// Answers every call of an interface with the value the function gives for the call (method name and arguments).
    /// </summary>
    internal class Answers<T> : RealProxy
    {
        private readonly Func<IMethodCallMessage, object> answer;

        private Answers(Func<IMethodCallMessage, object> answer)
            : base(typeof(T))
        {
            this.answer = answer;
        }

        public static T With(Func<IMethodCallMessage, object> answer) => (T)new Answers<T>(answer).GetTransparentProxy();

        public static T Nothing() => With(call => null);

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            object value;
            switch (call.MethodName)
            {
                case "Equals":
                    value = ReferenceEquals(this.GetTransparentProxy(), call.GetArg(0));
                    break;
                case "GetHashCode":
                    value = RuntimeHelpers.GetHashCode(this);
                    break;
                default:
                    value = this.answer(call);
                    break;
            }

            return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
    }
}
