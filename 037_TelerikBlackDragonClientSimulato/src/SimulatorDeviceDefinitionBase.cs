using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator
{
    /// <summary>
    /// A device skin built from one entry of a device definitions file; the subclasses add the frame,
    /// the status bar and the device type.
    /// </summary>
    public abstract class SimulatorDeviceDefinitionBase : ISimulatorDeviceDefinition
    {
        protected readonly SimulatorDeviceDefinitionData deviceDefinitionData;
        private readonly OSInfo osInfo;

        protected SimulatorDeviceDefinitionBase(SimulatorDeviceDefinitionData deviceDefinitionData)
        {
            this.deviceDefinitionData = deviceDefinitionData;
            // One OSInfo per definition, so the OS version the user picks stays with the device.
            this.osInfo = new OSInfo(deviceDefinitionData.UserAgents ?? Enumerable.Empty<UserAgentData>(), deviceDefinitionData.DefaultOsVersion);
        }

        public string Identifier
        {
            get { return this.deviceDefinitionData.Identifier; }
        }

        public abstract DeviceType DeviceType { get; }

        /// <summary>
        /// The platform named in the definition, ignoring case.
        /// </summary>
        public virtual DevicePlatform DevicePlatform
        {
            get { return (DevicePlatform)Enum.Parse(typeof(DevicePlatform), this.deviceDefinitionData.DevicePlatform, true); }
        }

        public string Name
        {
            get { return this.deviceDefinitionData.Name; }
        }

        public string Model
        {
            get { return this.deviceDefinitionData.Model; }
        }

        public string Uuid
        {
            get { return this.deviceDefinitionData.Uuid; }
        }

        public string Label
        {
            get { return this.deviceDefinitionData.Label; }
        }

        public string ToolTip
        {
            get { return this.deviceDefinitionData.ToolTip; }
        }

        public virtual SimulatorDeviceSize Size
        {
            get { return this.deviceDefinitionData.DeviceSize; }
        }

        public OSInfo OsInfo
        {
            get { return this.osInfo; }
        }

        public abstract StatusBarInfo StatusBar { get; }

        /// <summary>
        /// Versions that do not parse are skipped.
        /// </summary>
        public IEnumerable<Version> SupportedOsVersions
        {
            get
            {
                var versions = new List<Version>();
                foreach (var text in this.deviceDefinitionData.SupportedOsVersions ?? Enumerable.Empty<string>())
                {
                    Version version;
                    if (Version.TryParse(text, out version))
                    {
                        versions.Add(version);
                    }
                }

                return versions;
            }
        }

        /// <summary>
        /// A definition without a frame shows the bare screen.
        /// </summary>
        public virtual string FrameImage
        {
            get { return string.Empty; }
        }

        public abstract string ImageUri { get; }
    }
}
