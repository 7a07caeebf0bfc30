/*
 * Exposes the available virtual node providers as an enumerable sequence.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.WelmelinProject.CustomNodes
{
    public interface IVirtualNodeProviderService
    {
        IEnumerable<IVirtualNodeProvider> VirtualNodeProviders { get; }
    }
}
