/*
 * Simulates the Eqatec analytics plugin with in-memory state only. Creating a monitor sets a flag,
 * Start records a start time, and Stop, StopWithTimeout or Reset clear that time; Reset also
 * clears the flag. The status call reports fixed counts together with the elapsed run time. Start
 * also runs a console.warn script in the simulator that shows a limited-support message.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
	using System;
	using System.Collections.Generic;
	using Telerik.BlackDragon.Client.Simulator.Properties;
	
	public class EqatecPluginSensor : SimulatorSensorBase
    {
        private const string SensorServiceName = "EqatecAnalytics";

        private const string StartMethodName = "MonitorStart";

		private const string StopMethodName = "MonitorStop";

		private const string StopWithTimeoutMethodName = "MonitorStopWithTimeout";

		private const string CreateMonitorWithSettingsMethodName = "FactoryCreateMonitorWithSettings";

		private const string CreateMonitorMethodName = "FactoryCreateMonitor";

		private const string IsMonitorCreatedMethodName = "FactoryIsMonitorCreated";

		private const string GetStatusMethodName = "MonitorGetStatus";

		/// <summary>
		/// Set by either create call and cleared only by Reset; IsMonitorCreated reports it.
		/// </summary>
		private bool isMonitorCreated;

		/// <summary>
		/// Null means not running. Start sets it, and the constructor, Stop, StopWithTimeout and
		/// Reset clear it.
		/// </summary>
		private DateTime? startTime;

		public override string ServiceName
		{
			get
			{
				return SensorServiceName;
			}
		}

		public EqatecPluginSensor()
        {
            // AddRange adds to the base method table, and each key is the Cordova action name
            // routed to the matching handler.
            this.methods.AddRange(new Dictionary<string, Action<CallbackInvocator, string>>()
                                  {
                                      { CreateMonitorMethodName,          this.CreateMonitor },
                                      { CreateMonitorWithSettingsMethodName, this.CreateMonitorWithSettings },
                                      { StartMethodName,                  this.Start },
									  { StopMethodName,					  this.Stop },
									  { StopWithTimeoutMethodName,		  this.StopWithTimeout },
									  { IsMonitorCreatedMethodName,		  this.IsMonitorCreated },
									  { GetStatusMethodName,			  this.MonitorGetStatus },
                                  });

			this.InvalidateStartTime();
        }
        
		private void Start(CallbackInvocator invocator, string arguments)
		{
			// Calling Start again overwrites the time, so the elapsed count restarts from zero.
			this.startTime = DateTime.Now;

			invocator.Success(string.Empty);
			
			// Success is already sent before this point. The resource text goes between single
			// quotes as is and reaches the simulator as a JavaScript string literal.
			var script = string.Format("console.warn('{0}');", Resources.EqatecAnalyticsLimitedSupportMessage);
			SimulatorLoadService.Simulator.ExecuteScript(script);
			
		}

		public override void Reset()
		{
			this.isMonitorCreated = false;
			this.InvalidateStartTime();
		}

		private void Stop(CallbackInvocator invocator, string arguments)
		{
			this.InvalidateStartTime();

			invocator.Success(string.Empty);
		}

		/// <summary>
		/// Behaves the same as Stop; the timeout argument is not read.
		/// </summary>
		private void StopWithTimeout(CallbackInvocator invocator, string arguments)
		{
			this.InvalidateStartTime();

			invocator.Success(string.Empty);
		}

		private void CreateMonitorWithSettings(CallbackInvocator invocator, string arguments)
		{
			this.isMonitorCreated = true;

			invocator.Success("CreateMonitorWithSettings completed");
		}

		private void CreateMonitor(CallbackInvocator invocator, string arguments)
		{
			this.isMonitorCreated = true;

			invocator.Success("CreateMonitor completed");
		}

		private void IsMonitorCreated(CallbackInvocator invocator, string arguments)
		{
			// The flag is wrapped in an object with a Value property rather than sent as a bare
			// boolean.
			var wrapped = new { Value = this.isMonitorCreated };
			invocator.Success(wrapped);
		}

		private void MonitorGetStatus(CallbackInvocator invocator, string arguments)
		{
			// int Bucket_Count, int Count_Of_User_Settings_Available, int Count_Of_Available_Profile_Samples, int Count_Of_Active_Samples, int Count_Of_Generic_Values_Event_Store_Has_Available, int Count_Of_Feature_Usage_Event_Store_Has_Available, int Count_Of_Found_Exceptions
			var bucketCount = new
			                  {
				                  Bucket_Count = int.MaxValue,
				                  Count_Of_User_Settings_Available = 50,
				                  Count_Of_Available_Profile_Samples = 50,
				                  Count_Of_Active_Samples = 1000,
				                  Count_Of_Generic_Values_Event_Store_Has_Available = 1000,
				                  Count_Of_Feature_Usage_Event_Store_Has_Available = 10,
				                  Count_Of_Found_Exceptions = int.MaxValue,
			                  };
			var deviceId = "00000000000000000000000000000000";
			var state = "Connected";
			
			// HasStarted follows startTime. TimeRunning is the number of milliseconds since Start,
			// so a start 2.5 seconds earlier gives 2500, and it is 0 while stopped.
			var hasStarted = this.startTime.HasValue;
			var timeRunning = this.startTime == null ? TimeSpan.Zero : DateTime.Now - this.startTime.Value;
			var runningStatus = new
			                    {
				                    Counts = bucketCount,
				                    State = state,
				                    DeviceId = deviceId,
				                    HasStarted = hasStarted,
				                    TimeRunning = timeRunning.TotalMilliseconds,
			                    };
			invocator.Success(runningStatus);
		}

		private void InvalidateStartTime()
		{
			this.startTime = null;
		}
	}
}
