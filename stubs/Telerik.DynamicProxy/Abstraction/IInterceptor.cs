// Stands in for Telerik.DynamicProxy.Abstraction.IInterceptor: receives each call made on a proxy.
namespace Telerik.DynamicProxy.Abstraction
{
    public interface IInterceptor
    {
        void Intercept(IInvocation invocation);
    }
}
