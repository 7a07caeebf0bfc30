/*
 * Exposes a "Vibration" sensor service with a single vibrate method. The method ignores its
 * callback and arguments and only asks the imported notification service to vibrate.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Simulator.Services;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    public class VibrationSensor : SimulatorSensorBase
    {
        [Import]
        public INotificationService NotificationService { get; set; }

        private const string SensorServiceName = "Vibration";
        public override string ServiceName
        {
            get
            {
                return SensorServiceName;
            }
        }

        private const string VibrateMethodName = "vibrate";

        public VibrationSensor()
        {
            // Callers reach Vibrate through this name key in the base class's method table.
            this.methods.Add(VibrateMethodName, this.Vibrate);
        }

        private void Vibrate(CallbackInvocator arg1, string arg2)
        {
            this.NotificationService.Vibrate();
        }
    }
}
