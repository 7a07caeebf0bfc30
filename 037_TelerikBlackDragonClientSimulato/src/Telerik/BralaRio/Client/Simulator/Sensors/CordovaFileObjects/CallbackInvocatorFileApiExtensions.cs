namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    using System;

    internal static class CallbackInvocatorFileApiExtensions
    {
        /// <summary>
        /// Runs toExecute through the invocator, with 9 as the fallback error code; without handleErrorCode a
        /// failure reports the unknown error code 0 instead, for calls that are no file operation.
        /// </summary>
        public static void ExecuteWithDefaultErrorCode(this CallbackInvocator invocator, Func<object> toExecute, bool keepCallback = false, bool handleErrorCode = true)
        {
            invocator.Execute(toExecute, handleErrorCode ? 9 : 0, keepCallback);
        }
    }
}
