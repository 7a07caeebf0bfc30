/*
 * Contract for loading, refreshing and unloading the simulator browser for a device definition,
 * and for applying a target configuration. It also drives a separate developer tools browser that
 * can inspect an element at a point. Events named for each of these steps let listeners follow
 * loads, unloads and refreshes.
 */
using System;
using System.Windows;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    /// <summary>
    /// Service that should control the simulator out of view service.
    /// </summary>
    public interface ISimulatorLoadService
    {
        event EventHandler DevToolsLoaded;
        event EventHandler DevToolsUnloaded;

        event EventHandler SimulatorLoaded;
        event EventHandler SimulatorUnloaded;
        event EventHandler SimulatorRefreshed;

        IWebBrowser Simulator { get; }
        IWebBrowser DevTools { get; }

        ISimulatorDeviceDefinition DeviceDefinition { get; }

        string TargetConfiguration { get; }

        void LoadSimulator(ISimulatorDeviceDefinition deviceInfo);

        void ApplyConfiguration(string targetConfiguration);

        void UnloadSimulator();

        void RefreshSimulator();

        void LoadDevelopmentTools();

        void UnloadDevelopmentTools();

        /// <summary>
        /// Point here is the WPF type from System.Windows.
        /// </summary>
        void InspectElement(Point position);
    }
}
