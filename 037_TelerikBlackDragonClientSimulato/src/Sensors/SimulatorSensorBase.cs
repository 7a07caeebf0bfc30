using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Simulator.Services;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    /// <summary>
    /// Represents a simulator sensor. The simulator sensors are used to simulate device functionalities such as Geolocation or Notifications.
    /// </summary>
    public class SimulatorSensorBase : ISimulatorSensor
    {
        /// <summary>
        /// Gets the collection with all the methods and their names that the plugin requires.
        /// </summary>
        public IDictionary<string, Action<CallbackInvocator, string>> Methods
        {
            // Keys are Cordova method names; values take the callback invocator and the raw
            // arguments string.
            get { return this.methods; }
        }

        /// <summary>
        /// Gets the simulator configuration.
        /// </summary>
        [Import]
        public SimulatorConfiguration SimulatorConfiguration { get; set; }

        /// <summary>
        /// Gets the simulator load service.
        /// </summary>
        [Import]
        public ISimulatorLoadService SimulatorLoadService { get; set; }

        /// <summary>
        /// Gets the path to the directory that stores the content of the project.
        /// </summary>
        protected string BasePath
        {
            // Throws if the Import has not been satisfied, since SimulatorConfiguration is null
            // until composition.
            get { return this.SimulatorConfiguration.BasePath; }
        }

        /// <summary>
        /// Gets the name of the simulator sensor.
        /// </summary>
        public virtual string ServiceName
        {
            // Empty by default; subclasses return the Cordova service name they answer.
            get { return string.Empty; }
        }

        /// <summary>
        /// Resets the sensor to its default configuration.
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// Fills the Cordova Methods using the object handlers.
        /// </summary>
        /// <typeparam name="T">The ObjectHandler type.</typeparam>
        /// <param name="objectHandlers">The object handlers.</param>
        protected void PopulateMethods<T>(IEnumerable<T> objectHandlers)
        {
            foreach (var objectHandler in objectHandlers)
            {
                // Only public instance methods are scanned; static or nonpublic ones are never
                // registered.
                var objectHandlerMethods = objectHandler.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public);

                foreach (var methodInfo in objectHandlerMethods)
                {
                    // Inherited attributes are ignored, and only the first CordovaMethodAttribute
                    // on a method is used.
                    var cordovaMethodAttribute = methodInfo.GetCustomAttributes(typeof(CordovaMethodAttribute), false).OfType<CordovaMethodAttribute>().FirstOrDefault();

                    if (cordovaMethodAttribute != null)
                    {
                        var methodName = cordovaMethodAttribute.CordovaMethodName;
                        // Throws if the method's signature does not match Action taking
                        // CallbackInvocator and string.
                        var method = (Action<CallbackInvocator, string>)Delegate.CreateDelegate(typeof(Action<CallbackInvocator, string>), objectHandler, methodInfo);

                        // Add throws on a duplicate name, so two handlers exporting one Cordova
                        // method fail the whole population.
                        this.methods.Add(methodName, method);
                    }
                }
            }
        }

        /// <summary>
        /// Represents the collection that stores the names of all the methods that the plugin would use and the actual methods.
        /// </summary>
        protected Dictionary<string, Action<CallbackInvocator, string>> methods = new Dictionary<string, Action<CallbackInvocator, string>>();
    }
}
