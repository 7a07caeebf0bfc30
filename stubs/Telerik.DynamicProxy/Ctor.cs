// Stands in for Telerik.DynamicProxy.Ctor: the arguments handed to the proxied class's constructor.
namespace Telerik.DynamicProxy
{
    public class Ctor
    {
        public Ctor(params object[] arguments)
        {
            this.Arguments = arguments ?? new object[0];
        }

        public object[] Arguments { get; private set; }
    }
}
