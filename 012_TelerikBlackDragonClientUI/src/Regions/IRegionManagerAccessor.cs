/*
 * Reads the region name and region manager attached to WPF elements, and raises UpdatingRegions.
 */
using System;
using System.Windows;

namespace Telerik.BlackDragon.Client.UI.Regions
{
    public interface IRegionManagerAccessor
    {
        event EventHandler UpdatingRegions;

        string GetRegionName(DependencyObject element);

        IRegionManager GetRegionManager(DependencyObject element);
    }
}
