/*
 * Contract for an observable set of provisions, with asynchronous import from a stream and removal
 * of a single provision.
 */
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Collections;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    public interface IMobileProvisionStoreService
    {
        IObservableEnumerable<Provision> Provisions { get; }

        Task ImportProvisionAsync(Stream provision);

        Task RemoveProvisionAsync(Provision provision);
    }
}
