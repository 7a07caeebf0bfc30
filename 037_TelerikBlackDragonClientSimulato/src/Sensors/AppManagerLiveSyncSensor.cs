/*
 * Simulates the AppManagerLiveSync service with fixed answers. The constructor maps each method
 * name to a handler in the inherited methods table, and each handler ignores its arguments and
 * reports success. The simulated app is always on installed version 1.1-4, with update 1.1-5
 * available at a sample URL, so an update check in the simulator always finds an update. Asking
 * for the installed version also writes a limited-support warning to the simulated page's console.
 */
using System;
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Simulator.Properties;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    public class AppManagerLiveSyncSensor : SimulatorSensorBase
    {
        private const string SensorServiceName = "AppManagerLiveSync";
        private const string TryUpdateMethodName = "tryUpdate";
        private const string GetActiveUpdateMethodName = "getActiveUpdate";
        private const string ApplyActiveUpdateMethodName = "applyActiveUpdate";
        private const string OptionsMethodName = "options";
        private const string GetInstalledUpdateVersionMethodName = "getInstalledUpdateVersion";
        private const string InstalledVersion = "1.1-4";
        private const string UpdatedVersion = "1.1-5";
        private const string UpdateUrl = "https://sample-update-url.example";

        public override string ServiceName
        {
            get { return SensorServiceName; }
        }

        public AppManagerLiveSyncSensor()
        {
            this.methods.AddRange(new Dictionary<string, Action<CallbackInvocator, string>>()
            {
                { TryUpdateMethodName, this.TryUpdate },
                { GetActiveUpdateMethodName, this.GetActiveUpdate },
                { ApplyActiveUpdateMethodName, this.ApplyActiveUpdate },
                { OptionsMethodName, this.Options },
                { GetInstalledUpdateVersionMethodName, this.GetInstalledUpdateVersion }
            });
        }

        private void TryUpdate(CallbackInvocator invocator, string arguments)
        {
            invocator.Success(UpdatedVersion);
        }

        private void GetActiveUpdate(CallbackInvocator invocator, string arguments)
        {
            // The update is reported as never mandatory, with the sample URL as its root.
            var result = new
            {
                appVersion = UpdatedVersion,
                isMandatoryActiveUpdate = false,
                updateRootUrl = UpdateUrl
            };

            invocator.Success(result);
        }

        private void ApplyActiveUpdate(CallbackInvocator invocator, string arguments)
        {
            invocator.Success(UpdatedVersion);
        }

        private void Options(CallbackInvocator invocator, string arguments)
        {
            invocator.Success(string.Empty);
        }

        private void GetInstalledUpdateVersion(CallbackInvocator invocator, string arguments)
        {
            // Success is reported before the warning script runs.
            invocator.Success(InstalledVersion);

            // The message is placed between single quotes as is, so it must contain no single
            // quote or line break for the script to stay valid.
            var scriptToEvaluate = string.Format("console.warn('{0}');", Resources.AppManagerLiveSyncLimitedSupportMessage);
            this.SimulatorLoadService.Simulator.ExecuteScript(scriptToEvaluate);
        }
    }
}
