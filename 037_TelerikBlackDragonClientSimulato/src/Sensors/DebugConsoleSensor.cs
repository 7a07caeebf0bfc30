namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
	using Newtonsoft.Json.Linq;

	/// <summary>
	/// Defines a sensor for logging messages to the simulator.
	/// </summary>
	public class DebugConsoleSensor : ConsoleSensorBase
	{
		/// <inheritdoc />
		public override string ServiceName
		{
			get
			{
				return "Debug Console";
			}
		}

		/// <inheritdoc />
		protected override string ConsoleLogMethodName
		{
			get
			{
				return "log";
			}
		}

		/// <inheritdoc />
		protected override string ParseArguments(string arguments)
		{
			// The console log call is expected to carry exactly one element, the message.
			var parsedArguments = JArray.Parse(arguments);
			if (parsedArguments.Count == 1)
			{
				return parsedArguments[0].ToString();
			}
			// Any other argument count yields null, so the base class logs nothing.
			return null;
		}
	}
}
