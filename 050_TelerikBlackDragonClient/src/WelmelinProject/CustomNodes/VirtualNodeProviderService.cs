/*
 * Collects every exported virtual node provider through MEF and exposes them all from one shared
 * service instance.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject.CustomNodes
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Project;

    [Export(typeof(IVirtualNodeProviderService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class VirtualNodeProviderService : IVirtualNodeProviderService
    {
        [ImportMany]
        public IEnumerable<IVirtualNodeProvider> VirtualNodeProviders { get; set; }
    }
}
