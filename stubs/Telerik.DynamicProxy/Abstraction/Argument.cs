// Stands in for the argument entries of Telerik.DynamicProxy.Abstraction.IInvocation.Arguments.
namespace Telerik.DynamicProxy.Abstraction
{
    public class Argument
    {
        public Argument(object value)
        {
            this.Value = value;
        }

        public object Value { get; private set; }
    }
}
