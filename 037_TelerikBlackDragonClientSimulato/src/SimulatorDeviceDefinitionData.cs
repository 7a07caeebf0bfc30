/*
 * Plain data for one device definition as read from JSON. Identifier selects the factory's class,
 * DevicePlatform stays text until a custom definition parses it, and UserAgents holds entries with
 * text version bounds.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Simulator
{
    public class SimulatorDeviceDefinitionData
    {
        public SimulatorDeviceSize DeviceSize { get; set; }
        public string Identifier { get; set; }
        public string DevicePlatform { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }
        public string Uuid { get; set; }
        public string Label { get; set; }
        public string ToolTip { get; set; }
        public IEnumerable<UserAgentData> UserAgents { get; set; }
        public string DefaultOsVersion { get; set; }
        public IEnumerable<string> SupportedOsVersions { get; set; }
    }
}
