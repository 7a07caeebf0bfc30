using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Simulator.Screenshot;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    /// <summary>
    /// A sensor that returns system information and screenshots for feedback.
    /// </summary>
    public class TelerikFeedbackSensor : SimulatorSensorBase
    {
        /// <summary>
        /// The service name is used as written; the base class is expected to handle its reversal
        /// for clients.
        /// </summary>
        private const string SensorServiceName = "WELLATIXFeedback";

        private const string GetSystemInfoMethodName = "getSystemInfo";
        private const string GetScreenshotMethodName = "getScreenshot";

        /// <summary>
        /// Gets or sets the <see cref="IScreenshotProvider"/> instance.
        /// </summary>
        [Import]
        public IScreenshotProvider ScreenshotProvider { get; set; }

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
        /// Initializes a new instance of the <see cref="TelerikFeedbackSensor"/> class.
        /// </summary>
        public TelerikFeedbackSensor()
        {
            // Add throws on a duplicate name, so each method name may be registered only once.
            this.methods.Add(GetSystemInfoMethodName, this.GetSystemInfo);
            this.methods.Add(GetScreenshotMethodName, this.GetScreenshot);
        }

        private void GetSystemInfo(CallbackInvocator invocator, string arguments)
        {
            var deviceDefinition = this.SimulatorLoadService.DeviceDefinition;

            // The snake_case property names become the JSON keys of the result.
            var model = new
            {
                device_model = deviceDefinition.Model + " Simulator",
                application_version = SimulatorConfiguration.ApplicationVersion,
                cordova_version = SimulatorConfiguration.FrameworkVersion.ToString(),
                application_id = SimulatorConfiguration.ApplicationIdentifier,
                os_version = deviceDefinition.OsInfo.Version.ToString(),
                screen_width = deviceDefinition.Size.ScreenWidth,
                screen_height = deviceDefinition.Size.ScreenHeight,
                uuid = deviceDefinition.Uuid,
                user_agent = deviceDefinition.OsInfo.UserAgent
            };

            invocator.Success(model);
        }

        private async void GetScreenshot(CallbackInvocator invocator, string arguments)
        {
            // If taking the screenshot throws, this async void method sends no callback to the
            // app.
            var encodedImage = await this.ScreenshotProvider.GetScreenshotBase64EncodedAsync();
            invocator.Success(encodedImage);
        }
    }
}
