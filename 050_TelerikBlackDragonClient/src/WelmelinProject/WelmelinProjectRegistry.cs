using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    /// <summary>
    /// All behaviour comes from ObjectRegistryBase. This type only exports it for
    /// WelmelinProjectNode.
    /// </summary>
    [Export(typeof(IWelmelinProjectRegistry))]
    public class WelmelinProjectRegistry : Services.Implementation.ObjectRegistryBase<WelmelinProjectNode>, IWelmelinProjectRegistry
    {
        
    }
}
