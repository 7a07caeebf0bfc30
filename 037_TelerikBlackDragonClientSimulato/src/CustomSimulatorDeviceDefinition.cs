/*
 * Handles device data whose identifier matches no built-in definition. The container is a fixed
 * "Custom" group whose empty, mutable child list callers fill. Each custom definition parses its
 * platform from the data object's text, falls back to Android, then picks its icon from that
 * platform; its status bar has height 0 and no images.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator
{
    public class CustomSimulatorDeviceDefinitionsContainer
    {
        private readonly IList<ISimulatorDeviceDefinition> children = new List<ISimulatorDeviceDefinition>();

        public string Label
        {
            get
            {
                return "Custom";
            }
        }

        public string ImageUri
        {
            get
            {
                return "android.png";
            }
        }

        public IList<ISimulatorDeviceDefinition> Children
        {
            get { return this.children; }
        }
    }

    public class CustomSimulatorDeviceDefinition : SimulatorDeviceDefinitionBase
    {
        private readonly StatusBarInfo statusBarInfo = new StatusBarInfo
        {
            Height = 0,
        };

        public CustomSimulatorDeviceDefinition(SimulatorDeviceDefinitionData deviceDefinitionData)
            : base(deviceDefinitionData)
        {
        }

        public override DeviceType DeviceType
        {
            get { return DeviceType.Custom; }
        }

        public override DevicePlatform DevicePlatform
        {
            get
            {
                var devicePlatform = DevicePlatform.Android;
                // Parsing is case-sensitive, so null, empty, "android" or an unknown name fails;
                // resetting to Android matters because a failed parse leaves the enum's default
                // value, which need not be Android.
                if (!DevicePlatform.TryParse(this.deviceDefinitionData.DevicePlatform, out devicePlatform))
                {
                    devicePlatform = DevicePlatform.Android;
                }

                return devicePlatform;
            }
        }

        public override string ImageUri
        {
            get
            {
                // Reads DevicePlatform again, so "iOS" gives "iphone.png" and unparsed text gives
                // "android.png"; any other parsed platform returns an empty string.
                switch (this.DevicePlatform)
                {
                    case DevicePlatform.Android:
                        return "android.png";
                    case DevicePlatform.iOS:
                        return "iphone.png";
                    case DevicePlatform.WP8:
                        return "WP8.png";
                    default:
                        return string.Empty;
                }
            }
        }

        public override StatusBarInfo StatusBar
        {
            get
            {
                return this.statusBarInfo;
            }
        }
    }
}
