/*
 * A region behavior that can also read and set the DependencyObject hosting its region.
 */
using System.Windows;

namespace Telerik.BlackDragon.Client.UI.Regions.Behaviors
{
    public interface IHostAwareRegionBehavior : IRegionBehavior
    {
        DependencyObject HostControl { get; set; }
    }
}
