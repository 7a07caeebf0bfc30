namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    using System;

    internal static class CallbackInvocatorFileApiExtensions
    {
        /// <summary>
        /// Runs toExecute through the invocator, with 9 as the fallback error code.
        /// </summary>
        public static void ExecuteWithDefaultErrorCode(this CallbackInvocator invocator, Func<object> toExecute, bool keepCallback = false)
        {
            invocator.Execute(toExecute, 9, keepCallback);
        }
    }
}
