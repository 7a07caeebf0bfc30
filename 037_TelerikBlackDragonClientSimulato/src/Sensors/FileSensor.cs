using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    /// <summary>
    /// A sensor that handles file system access and file uploading.
    /// </summary>
    public class FileSensor : SimulatorSensorBase, IPartImportsSatisfiedNotification
    {
        private const string SensorServiceName = "File";
        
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
        /// Gets or sets the cordova file objects handlers.
        /// </summary>
        [ImportMany(typeof(ICordovaFileObjectsHandler))]
        internal IEnumerable<ICordovaFileObjectsHandler> CordovaFileObjectsHandlers { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FileSensor"/> class.
        /// </summary>
        public FileSensor()
        {
            // The methods table starts empty here, and OnImportsSatisfied fills it.
            this.methods = new Dictionary<string, System.Action<CallbackInvocator, string>>();
        }

        /// <summary>
        /// Called when parts have changed.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Handler methods can only be registered after MEF has set CordovaFileObjectsHandlers,
            // so this cannot be done in the constructor.
            PopulateMethods(this.CordovaFileObjectsHandlers);
        }
    }
}
