/*
 * Keeps one debug launcher per connected mobile device and tells listeners when that set changes.
 * Once MEF has filled DeviceService and CompositionService, OnImportsSatisfied registers launchers
 * for the devices already known and subscribes to the found and lost events, so later arrivals and
 * removals update the launchers dictionary. Each new launcher has its own imports satisfied before
 * it is stored. DebugLaunchersChanged is raised only when a launcher is actually added or removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Design;
using Telerik.BlackDragon.Client.Filtering;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Client.Identifiers;
using Telerik.SelnoRex.DebugTarget;

namespace Telerik.BlackDragon.Client.DebuggerEngine.Launchers
{
    [Export(typeof(IDebugLauncherProvider))]
    [PartMetadata("VisualStudioTargetVersion", VisualStudioVersions.VS11)]
    internal class DeviceDebugLauncherProvider : IDebugLauncherProvider, IPartImportsSatisfiedNotification
    {
        #region Events
        public event EventHandler DebugLaunchersChanged;
        #endregion

        #region Fields
        /// <summary>
        /// Platforms absent from this table get no launcher; the value is the menu command the
        /// device's launcher is created with.
        /// </summary>
        private static readonly IDictionary<DevicePlatform, CommandID> commands = new Dictionary<DevicePlatform, CommandID>
        {
            { DevicePlatform.iOS, WelmelinMenuIdentifiers.iOSDeviceLauncher },
            { DevicePlatform.Android, WelmelinMenuIdentifiers.AndroidDeviceLauncher },
        };

        /// <summary>
        /// Keyed by device so the lost event can find the launcher to drop; the dictionary's key
        /// equality decides what counts as the same device.
        /// </summary>
        private readonly IDictionary<IMobileDevice, IDebugLauncher> launchers;
        #endregion

        #region Constructors
        public DeviceDebugLauncherProvider()
        {
            this.launchers = new Dictionary<IMobileDevice, IDebugLauncher>();
        }
        #endregion

        #region Properties
        [Import]
        public IDeviceService DeviceService { get; set; }

        [Import]
        public System.ComponentModel.Composition.ICompositionService CompositionService { get; set; }

        public IEnumerable<IDebugLauncher> Launchers
        {
            get { return this.launchers.Values; }
        }
        #endregion

        #region IPartImportsSatisfiedNotification Members
        public void OnImportsSatisfied()
        {
            // Runs only after imports are set, because DeviceService and CompositionService are
            // unset before then.
            this.DeviceService.Devices.ForEach(this.RegisterLauncher);
            this.DeviceService.DeviceFound += this.OnDeviceFound;
            this.DeviceService.DeviceLost += this.OnDeviceLost;
        }

        private void OnDeviceFound(object sender, EventArgs<IMobileDevice> eventArgs)
        {
            this.RegisterLauncher(eventArgs.Value);
        }

        private void OnDeviceLost(object sender, EventArgs<IMobileDevice> eventArgs)
        {
            this.UnregisterLauncher(eventArgs.Value);
        }
        #endregion

        #region Private Helpers
        private void RegisterLauncher(IMobileDevice device)
        {
            CommandID menuItemId;
            // Devices on platforms without a command are skipped silently, and no change event is
            // raised for them.
            if (!commands.TryGetValue(device.Platform, out menuItemId))
            {
                return;
            }

            var launcher = new DeviceDebugLauncher(menuItemId, device);
            CompositionService.SatisfyImportsOnce(launcher);
            // Dictionary.Add throws ArgumentException if the same device is registered a second
            // time.
            this.launchers.Add(device, launcher);
            this.RaiseDebugLaunchersChanged();
        }

        private void UnregisterLauncher(IMobileDevice device)
        {
            // Remove returns false for devices that never got a launcher, such as those on
            // unsupported platforms, so no change event fires for them.
            if (!this.launchers.Remove(device))
            {
                return;
            }

            this.RaiseDebugLaunchersChanged();
        }

        private void RaiseDebugLaunchersChanged()
        {
            EventHelper.RaiseEvent(this, this.DebugLaunchersChanged);
        }
        #endregion
    }
}
