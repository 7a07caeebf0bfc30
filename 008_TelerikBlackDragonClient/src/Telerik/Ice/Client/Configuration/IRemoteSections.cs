/*
 * Type-keyed store of sections: register an instance, retrieve it by T.
 */
namespace Telerik.Ice.Client.Configuration
{
    public interface IRemoteSections
    {
        void RegisterSection<T>(T section);
        T GetSection<T>();
    }
}
