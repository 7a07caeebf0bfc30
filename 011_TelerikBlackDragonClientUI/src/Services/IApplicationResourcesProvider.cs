/*
 * Exposes a non-generic dictionary of application resources.
 */
namespace Telerik.BlackDragon.Client.UI.Services
{
    using System.Collections;

    public interface IApplicationResourcesProvider
    {
        IDictionary Resources { get; }
    }
}
