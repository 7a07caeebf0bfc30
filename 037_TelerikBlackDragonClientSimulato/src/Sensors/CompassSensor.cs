/*
 * Answers the Cordova compass getHeading action from the heading currently held by the geolocation
 * view model, which MEF supplies through the import.
 */
using Telerik.BlackDragon.Client.Simulator.Service;
using Telerik.BlackDragon.Client.Simulator.ViewModels;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Common.Extensions;

    public class CompassSensor : SimulatorSensorBase
    {
        private const string SensorServiceName = "Compass";
        private const string GetHeadingMethodName = "getHeading";

        [Import]
		internal GeoLocationViewModel GeoLocationSimulatorViewModel { get; set; }

        public override string ServiceName
        {
            get
            {
                return SensorServiceName;
            }
        }

        public CompassSensor()
        {
	        
			this.methods.Add(GetHeadingMethodName, this.GetHeading);
        }

 

        private void GetHeading(CallbackInvocator invocator, string arguments)
        {
            TaskFactories.SynchronizationContextFactory.StartNew(() =>
            {
                // The one heading is reported as both magnetic and true heading, with an accuracy
                // of 0.0. For example, a heading of 90 gives {magneticHeading: 90, trueHeading:
                // 90, headingAccuracy: 0.0}.
                var heading = this.GeoLocationSimulatorViewModel.Heading;
                
                var result = new
                                 {
                                     magneticHeading = heading,
                                     trueHeading = heading,
                                     headingAccuracy = 0.0
                                 };

                invocator.Success(result);
            });
        }
    }
}
