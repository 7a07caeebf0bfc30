namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
	using Newtonsoft.Json.Linq;

	/// <summary>
	/// Defines a sensor for simulating Cordova's Logger plugin
	/// </summary>
	public class LoggerSensor : ConsoleSensorBase
	{
		/// <inheritdoc />
		public override string ServiceName
		{
			get
			{
				return "Logger";
			}
		}

		/// <inheritdoc />
		protected override string ConsoleLogMethodName
		{
			get
			{
				return "logLevel";
			}
		}

		/// <inheritdoc />
		protected override string ParseArguments(string arguments)
		{
			var parsedArguments = JArray.Parse(arguments);
			// The logLevel call is expected to carry two elements, the level and then the message.
			// Only the message is logged.
			if (parsedArguments.Count == 2)
			{
				return parsedArguments[1].ToString();
			}
			// Any other argument count yields null, so nothing is logged.
			return null;
		}
	}
}
