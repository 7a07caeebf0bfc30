using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Marks a part that works on its own once composed: every implementation is exported under
    /// this contract, so the host creates it by asking the container for all controllers.
    /// </summary>
    [InheritedExport]
    public interface IController
    {
    }
}
