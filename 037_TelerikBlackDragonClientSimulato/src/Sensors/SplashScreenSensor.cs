using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Simulator.Services;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    /// <summary>
    /// A sensor that handles showing/hiding a splash screen.
    /// </summary>
    public class SplashScreenSensor : SimulatorSensorBase
    {
        private const string SensorServiceName = "SplashScreen";

        /// <summary>
        /// Gets or sets the splash screen service used for showing or hiding a splash screen.
        /// </summary>
        [Import]
        public ISplashScreenService SplashScreenService { get; set; }

        /// <summary>
        /// Gets the service name of this sensor.
        /// Based on this service name the js service would call the
        /// native sensor's method. Supports Right to Left service
        /// names since they will be reversed before
        /// sending them to clients.
        /// </summary>
        public override string ServiceName
        {
            get { return SensorServiceName; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SplashScreenSensor"/> class.
        /// </summary>
        public SplashScreenSensor()
        {
            // These methods invoke no callback, so the app gets no success or error reply.
            this.methods.AddRange(new Dictionary<string, Action<CallbackInvocator, string>>() { { "show", this.ShowSplashScreen }, { "hide", this.HideSplashScreen } });
        }

        private void ShowSplashScreen(CallbackInvocator invocator, string arguments)
        {
            this.SplashScreenService.ShowSplashScreen();
        }

        private void HideSplashScreen(CallbackInvocator invocator, string arguments)
        {
            this.SplashScreenService.HideSplashScreen();
        }
    }
}
