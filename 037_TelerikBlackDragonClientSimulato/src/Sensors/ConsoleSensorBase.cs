namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
	using System.ComponentModel.Composition;
	using System.Threading;

	/// <summary>
	/// Defines a common base for sensors sending log messages to the simulator's console.
	/// </summary>
	public abstract class ConsoleSensorBase : SimulatorSensorBase
	{
		/// <summary>
		/// Gets the name of the cordova's log method. Derived classes implement this method.
		/// </summary>
		protected abstract string ConsoleLogMethodName { get; }
		
		/// <summary>
		/// Gets or sets the simulator's log sender instance. Imported.
		/// </summary>
		[Import]
		public SimulatorLogSender LogSender { get; set; }

		/// <summary>
		/// Gets or sets the synchronization context instance. Imported.
		/// </summary>
		[Import]
		public SynchronizationContext SynchronizationContext { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConsoleSensorBase" /> class.
		/// </summary>
		protected ConsoleSensorBase()
		{
			// This calls an abstract property from the base constructor, before the derived
			// constructor runs. Overrides must therefore return a constant that needs no instance
			// state.
			this.methods.Add(this.ConsoleLogMethodName, this.LogMethod);
		}
		
		/// <summary>
		/// Specifies the implementation of Cordova's log methods (the log method to be specific when using the console plugin).
		/// </summary>
		/// <param name="invocator">The callback invocator to use for execution results/errors.</param>
		/// <param name="arguments">Provides the arguments for the method.</param>
		private void LogMethod(CallbackInvocator invocator, string arguments)
		{
			// Parsing and sending are posted to the imported context, so the log is written there
			// and not on the calling thread. The invocator is never called back.
			this.SynchronizationContext.Post(
			    () =>
			    {
				    var message = this.ParseArguments(arguments);
				    // Null from ParseArguments means the argument shape was not recognised, and
				    // the message is dropped without a log entry.
				    if (message != null)
				    {
					    this.LogSender.SendLog(message);
				    }
			    });
		}

		/// <summary>
		/// Parses the arguments string and extracts the interesting info for logging.
		/// </summary>
		/// <param name="arguments">The arguments of the cordova method invocation.</param>
		/// <returns>The extracted log message or null if no message was parsed.</returns>
		protected abstract string ParseArguments(string arguments);
	}
}
