/*
 * Simulates the Geolocation service. All position data is read from the imported
 * GeoLocationViewModel at the moment it is sent. getLocation replies once. addWatch starts a timer
 * per watch id that repeatedly sends positions through the watch's invocator. clearWatch stops
 * that timer and sends one last position to the stored invocator. The timer and invocator maps
 * share the same watch-id keys and are emptied together on Reset.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Timers;
    using Telerik.BlackDragon.Client.Simulator.ViewModels;
    using Newtonsoft.Json.Linq;

    public class GeolocationSensor : SimulatorSensorBase
    {
        private const string SensorServiceName = "Geolocation";
        private const string GetLocationMethodName = "getLocation";
        private const string AddWatchMethodName = "addWatch";
        private const string ClearWatchMethodName = "clearWatch";
        /// <summary>
        /// Timer interval in milliseconds, so a watch pushes a position every 6 seconds.
        /// </summary>
        private const int RefreshInterval = 6000;

        /// <summary>
        /// Concurrent maps are used because entries are added and removed in queued work while
        /// Reset may run from elsewhere.
        /// </summary>
        private readonly ConcurrentDictionary<string, Timer> timersById;
        private readonly ConcurrentDictionary<string, CallbackInvocator> callBackInvocatorsById;
        
        [Import]
        internal GeoLocationViewModel GeoLocationSimulatorViewModel { get; set; }

		public override string ServiceName
		{
			get
			{
				return SensorServiceName;
			}
		}

		public GeolocationSensor()
		{
		    this.timersById = new ConcurrentDictionary<string, Timer>();
		    this.callBackInvocatorsById = new ConcurrentDictionary<string, CallbackInvocator>();

			methods.AddRange(new Dictionary<string, Action<CallbackInvocator, string>>
			{
			    { GetLocationMethodName, this.GetCurrentPosition },
                { AddWatchMethodName, this.AddWatch },
                { ClearWatchMethodName, this.ClearWatch }
			});
		}

        public override void Reset()
        {
            // Timers are stopped before the map is cleared, because a cleared but running timer
            // would keep firing its Elapsed handler. No final position is sent to watches on
            // reset.
            foreach (var timer in this.timersById.Values)
            {
                timer.Stop();
            }

            this.timersById.Clear();
            this.callBackInvocatorsById.Clear();
        }

        private void GetCurrentPosition(CallbackInvocator invocator, string arguments)
        {
            TaskFactories.SynchronizationContextFactory.StartNew(() =>
            {
                dynamic data = this.GetGeolocationData();
                invocator.Success(data);
            });
        }

        private void AddWatch(CallbackInvocator invocator, string arguments)
        {
            TaskFactories.SynchronizationContextFactory.StartNew(() =>
            {
                // Surrounding double quotes are stripped before parsing. For example, "[\"w1\"]"
                // wrapped in quotes becomes ["w1"], while an unquoted array is left unchanged. The
                // watch id is the first element.
                var argumentsJSon = JArray.Parse(arguments.Trim('\"'));

                var watchId = (string)argumentsJSon[0];
                var timer = new Timer(RefreshInterval);

                // System.Timers.Timer raises Elapsed on a thread-pool thread, not on the
                // synchronization context. The true flag matches the repeated-callback use in
                // NetworkSensor.
                timer.Elapsed += (s, args) =>
                {
                    dynamic data = this.GetGeolocationData();
                    invocator.Success(data, true);
                };

                timer.Start();
                // GetOrAdd keeps the existing entry if the id is already present. The timer is
                // started before registration.
                this.timersById.GetOrAdd(watchId, timer);
                this.callBackInvocatorsById.GetOrAdd(watchId, invocator);
            });
        }

        private void ClearWatch(CallbackInvocator invocator, string arguments)
        {
            TaskFactories.SynchronizationContextFactory.StartNew(() =>
            {
                // Unlike AddWatch, the arguments are parsed as they are, without trimming quotes.
                var argumentsJSon = JArray.Parse(arguments);
                var watchId = (string)argumentsJSon[0];

                Timer timer;
                if (this.timersById.TryRemove(watchId, out timer))
                {
                    timer.Stop();
                }

                CallbackInvocator watchInvocator;
                // The final position goes to the invocator stored by addWatch, not to the
                // clearWatch invocator, which receives no reply.
                if (this.callBackInvocatorsById.TryRemove(watchId, out watchInvocator))
                {
                    dynamic data = this.GetGeolocationData();
                    watchInvocator.Success(data);
                }
            });
        }

        private object GetGeolocationData()
        {
            // The timestamp is local time from DateTime.Now. Every other field reflects the view
            // model's current values.
            var data = new
                       {
                           timestamp = DateTime.Now,
                           latitude = this.GeoLocationSimulatorViewModel.Latitude,
                           longitude = this.GeoLocationSimulatorViewModel.Longitude,
                           altitude = this.GeoLocationSimulatorViewModel.Altitude,
                           accuracy = this.GeoLocationSimulatorViewModel.Accuracy,
                           heading = this.GeoLocationSimulatorViewModel.Heading,
                           speed = this.GeoLocationSimulatorViewModel.Speed,
                           altitudeAccuracy = this.GeoLocationSimulatorViewModel.AltitudeAccuracy
                       };
            return data;
        }
    }
}
