// Stands in for the argument entries of Telerik.DynamicProxy.Abstraction.IInvocation.Arguments.
namespace Telerik.DynamicProxy.Abstraction
{
    public class InvocationArgument
    {
        public InvocationArgument(object value)
        {
            this.Value = value;
        }

        public object Value { get; private set; }
    }
}
