/*
 * Reads two boolean flags from a device's property list. A missing property or a value that does
 * not parse as a boolean both yield false.
 */
using Microsoft.VisualStudio.DeviceConnectivity.Interop;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    public static class CcDeviceExtensions
    {
        public static bool IsEmulator(this ICcDevice ccDevice)
        {
            return ccDevice.GetBoolPropertyValue("Emulator");
        }

        public static bool IsPseudoDevice(this ICcDevice ccDevice)
        {
            return ccDevice.GetBoolPropertyValue("IsPseudoDevice");
        }

        /// <summary>
        /// Only "True" or "False" (any case, surrounding spaces allowed) count as text: "True"
        /// gives true, while "1" or "yes" leave the value false. SmartDeviceException from
        /// GetProperty is not caught and still propagates.
        /// </summary>
        private static bool GetBoolPropertyValue(this ICcDevice ccDevice, string propertyName)
        {
            bool propBoolValue = false;
            try
            {
                var propertyValueString = ((ICcObject)ccDevice).GetProperty(propertyName);

                bool.TryParse(propertyValueString, out propBoolValue);
            }
            catch (PropertyNotFoundException)
            {
                return false;
            }

            return propBoolValue;
        }
    }
}
