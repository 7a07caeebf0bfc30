/*
 * Routes Cordova bridge calls from the simulated page to imported simulator sensors.
 * OnImportsSatisfied indexes the sensors by service name and hooks simulator unload and refresh to
 * reset them. It must run before Execute, which otherwise meets a null dictionary. Execute packs
 * the call into a command. HandleBridgeCommand then calls the sensor method registered under the
 * action name, passing a CallbackInvocator that runs reply scripts in the currently loaded
 * simulator browser.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.Simulator.Sensors;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors
{
    [Export]
    public class CordovaExecutionProcessor : IPartImportsSatisfiedNotification
    {
        private Dictionary<string, ISimulatorSensor> sensorsByServiceName;

        [ImportMany(typeof(ISimulatorSensor))]
        public IEnumerable<ISimulatorSensor> Sensors { get; set; }

        [Import]
        public ISimulatorLoadService SimulatorLoadService { get; set; }

        public void Execute(string service, string action, string callbackId, string arguments)
        {
            var command = new CordovaBridgeCommand()
            {
                Id = callbackId,
                ClassName = service,
                MethodName = action,
                Arguments = arguments
            };

            HandleBridgeCommand(command);
        }

        public void OnImportsSatisfied()
        {
            // ToDictionary throws if two sensors report the same ServiceName, and lookups are
            // case-sensitive with the default comparer.
            sensorsByServiceName = this.Sensors.ToDictionary(x => x.ServiceName);
            // Resetting on both unload and refresh means sensor state starts fresh for each loaded
            // page.
            this.SimulatorLoadService.SimulatorUnloaded += (object sender, System.EventArgs args) => { this.ResetSimulatorSensors(); };
            this.SimulatorLoadService.SimulatorRefreshed += (object sender, System.EventArgs args) => { this.ResetSimulatorSensors(); };
        }

        private void HandleBridgeCommand(CordovaBridgeCommand command)
        {
            ISimulatorSensor sensor;
            Action<CallbackInvocator, string> cordovaExecutionHandler;

            var callbackInvocator = new CallbackInvocator(
                              command.Id,
                              script =>
                              {
                                  // The browser is fetched when the callback fires, not when the
                                  // command arrives, so replies go to whatever simulator is loaded
                                  // then and are dropped when none is.
                                  var browser = this.SimulatorLoadService.Simulator;
                                  if (browser != null)
                                  {
                                      browser.ExecuteScript(script);
                                  }
                              });

            if (sensorsByServiceName.TryGetValue(command.ClassName, out sensor) &&
                sensor.Methods.TryGetValue(command.MethodName, out cordovaExecutionHandler))
            {
                cordovaExecutionHandler(callbackInvocator, command.Arguments);
            }
            else
            {
                // An unknown service or an unknown method both produce this same error callback
                // instead of an exception.
                callbackInvocator.Error(CordovaPluginResultStatus.IllegalAccessException, "Not Supported in Simulator");
            }
        }

        private void ResetSimulatorSensors()
        {
            foreach (var sensor in this.Sensors)
            {
                sensor.Reset();
            }
        }

        private class CordovaBridgeCommand
        {
            public string Id { get; set; }

            public string ClassName { get; set; }

            public string MethodName { get; set; }

            public string Arguments { get; set; }
        }
    }
}
