/*
 * Handles the Device service's getDeviceInfo call on the synchronization context. It builds an
 * anonymous object from the loaded device definition and the configured framework version, then
 * passes it to the invocator as a success result.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    using System;

    public class DeviceInfoSensor : SimulatorSensorBase
    {
        private const string SensorServiceName = "Device";
        private const string GetDeviceInfoMethodName = "getDeviceInfo";

        public override string ServiceName
        {
            get
            {
                return SensorServiceName;
            }
        }

        public DeviceInfoSensor()
        {
            // The handler is registered under its method name in the base class's methods map,
            // which is how calls are dispatched to it.
            methods.Add(GetDeviceInfoMethodName, GetDeviceInfo);
        }

        private void GetDeviceInfo(CallbackInvocator invocator, string arguments)
        {
            TaskFactories.SynchronizationContextFactory.StartNew(() =>
            {
                var currentDevice = SimulatorLoadService.DeviceDefinition;

                var cordovaVersion = SimulatorConfiguration.FrameworkVersion;
                string deviceModel = null;
                // Model is reported only for framework version Cordova23 or later. For older
                // versions the model field stays null.
                if (cordovaVersion >= VersionConstants.Cordova23)
                {
                    deviceModel = currentDevice.Model;
                }

                // The platform string depends on the framework version. ToString(2) keeps only
                // major.minor, so an OS version of 4.4.2 is reported as "4.4".
                var deviceInfo = new
                {
                    platform = currentDevice.GetDevicePlatformAsString(cordovaVersion),
                    version = currentDevice.OsInfo.Version.ToString(2),
                    name = currentDevice.Name,
                    model = deviceModel,
                    uuid = currentDevice.Uuid,
                    cordova = cordovaVersion.ToString()
                };

                invocator.Success(deviceInfo);
            });
        }
    }
}
