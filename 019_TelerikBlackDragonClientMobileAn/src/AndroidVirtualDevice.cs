/*
 * Represents one Android virtual device. Its name and API level are fixed at creation, and the
 * other details are read on demand from the key/value map that IniFileParser builds from the
 * device's config.ini. CreateFrom is the only way to build an instance, and it returns null
 * instead of a device when no API level can be extracted from the target string.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    using System.Collections.Generic;

    using Telerik.BlackDragon.Common;
    using Telerik.BlackDragon.Common.IO;

    public sealed class AndroidVirtualDevice : IAndroidVirtualDevice
    {
        private const string AbiTypePropertyKey = "abi.type";
        private const string DevicePropertyKey = "hw.device.name";
        private const string ManufacturerPropertyKey = "hw.device.manufacturer";
        private const string SdcardPropertyKey = "sdcard.size";
        private const string SkinPropertyKey = "skin.name";
        private const string DensityPropertykey = "hw.lcd.density";
        private const string SdcardExistsPropertyKey = "hw.sdCard";
        /// <summary>
        /// Compared ordinally and case-insensitively, so hw.sdCard=YES or Yes counts as present.
        /// </summary>
        private const string BooleanTruePropertyValue = "yes";

        /// <summary>
        /// Taken from IniFileParser and never replaced after construction, so every property
        /// reflects the file as it was when the device was created.
        /// </summary>
        private readonly IDictionary<string, string> propertiesMap;

        public string Name { get; private set; }

        public string ApiLevel { get; private set; }

        public string DensityResolution
        {
            get
            {
                return this.propertiesMap.GetValueOrDefault(AndroidVirtualDevice.DensityPropertykey);
            }
        }

        public string AbiType
        {
            get
            {
                return this.propertiesMap.GetValueOrDefault(AndroidVirtualDevice.AbiTypePropertyKey);
            }
        }

        public string Device
        {
            get
            {
                return this.propertiesMap.GetValueOrDefault(AndroidVirtualDevice.DevicePropertyKey);
            }
        }

        public string Manufacturer
        {
            get
            {
                return this.propertiesMap.GetValueOrDefault(AndroidVirtualDevice.ManufacturerPropertyKey);
            }
        }

        public bool SdcardExist
        {
            get
            {
                // With hw.sdCard=no this is false; only a value matching yes makes it true.
                return this.propertiesMap.GetValueOrDefault(AndroidVirtualDevice.SdcardExistsPropertyKey).EqualsOrdinalIgnoreCase(AndroidVirtualDevice.BooleanTruePropertyValue);
            }
        }

        public string Sdcard
        {
            get
            {
                return this.propertiesMap.GetValueOrDefault(AndroidVirtualDevice.SdcardPropertyKey);
            }
        }

        public string Skin
        {
            get
            {
                return this.propertiesMap.GetValueOrDefault(AndroidVirtualDevice.SkinPropertyKey);
            }
        }

        private AndroidVirtualDevice(string name, string apiLevel, IDictionary<string, string> propertiesMap)
        {
            this.Name = name;
            this.ApiLevel = apiLevel;
            this.propertiesMap = propertiesMap;
        }

        public static AndroidVirtualDevice CreateFrom(IFileContents configIniFileContent, string name, string target)
        {
            Argument.MustNotBeNull(configIniFileContent, nameof(configIniFileContent));
            Argument.MustNotBeNullOrEmpty(name, nameof(name));
            Argument.MustNotBeNullOrEmpty(target, nameof(target));

            // The target is checked before the file is parsed, so a target with no API level never
            // causes the config contents to be opened.
            var apiLevel = AndroidTargetHelper.ExtractApiLevel(target);
            if (!string.IsNullOrEmpty(apiLevel))
            {
                // Parsing throws ConfigFileParseException for any line that isn't key=value, and
                // the exception reaches the caller.
                return new AndroidVirtualDevice(name, apiLevel, IniFileParser.Parse(configIniFileContent));
            }

            return null;
        }
    }
}
