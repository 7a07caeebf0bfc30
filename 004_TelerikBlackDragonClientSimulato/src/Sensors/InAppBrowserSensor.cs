/*
 * Exposes an "InAppBrowser" sensor service whose open and close methods are registered by name in
 * the base class's method table. Each call is marshalled onto the synchronization context and then
 * forwarded to the imported in-app browser service.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using Newtonsoft.Json.Linq;
using Telerik.BlackDragon.Client.Simulator.Services;
using static Telerik.BlackDragon.Client.TaskFactories;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    public class InAppBrowserSensor : SimulatorSensorBase, System.ComponentModel.Composition.IPartImportsSatisfiedNotification
    {
        [Import]
        public IInAppBrowserService InAppBrowserService { get; set; }

        private const string SensorServiceName = "InAppBrowser";
        public override string ServiceName
        {
            get
            {
                return SensorServiceName;
            }
        }

        private const string OpenMethodName = "open";
        private const string CloseMethodName = "close";

        public InAppBrowserSensor()
        {
            this.methods.AddRange(new Dictionary<string, System.Action<CallbackInvocator, string>>
            {
                { OpenMethodName, Open },
                { CloseMethodName, Close }
            });
        }

        public void OnImportsSatisfied()
        {
        }

        private void Open(CallbackInvocator invocator, string arguments)
        {
            SynchronizationContextFactory.StartNew(() =>
            {
                // The arguments string must be a JSON array whose first element is the target; a
                // non-array or empty array throws inside the started task.
                var argsArray = JArray.Parse(arguments);
                var path = (string)argsArray[0];
                // Slashes are trimmed from both ends so the path joins BasePath as a relative
                // path: for example, "/help.html" with BasePath C:\app checks C:\app\help.html. If
                // that file exists, its resolved local path is opened; otherwise the original
                // string, such as a web address, is passed through unchanged.
                var resolvedPath = PathEx.Normalize(Path.Combine(this.BasePath, path.Trim('/')));
                if (System.IO.File.Exists(resolvedPath))
                {
                    path = resolvedPath;
                }

                this.InAppBrowserService.Open(path, invocator);
            });
        }

        private void Close(CallbackInvocator invocator, string arguments)
        {
            SynchronizationContextFactory.StartNew(() =>
            {
                this.InAppBrowserService.Close();
            });
        }
    }
}
