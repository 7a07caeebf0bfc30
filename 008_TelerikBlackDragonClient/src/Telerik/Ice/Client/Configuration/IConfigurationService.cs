/*
 * Local general section, async remote sections, and an IDisposable subscription to sections-loaded
 * callbacks.
 */
using System;
using System.Threading.Tasks;

namespace Telerik.Ice.Client.Configuration
{
    public interface IConfigurationService
    {
        IGeneralSection GeneralSection { get; }

        Task<IRemoteSections> GetRemoteSectionsAsync();

        IDisposable SubscribeForSectionsLoaded(Func<Task> action);
    }
}
