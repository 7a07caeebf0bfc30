/*
 * Delivers results of simulated Cordova plugin calls back to page script. Execute runs the work on
 * the synchronization-context task factory and sends its return value to Success or its failure to
 * Error. Both build a JSON result object, which ExecuteCallback wraps in a cordova.callbackSuccess
 * or cordova.callbackError call for the stored callback id. The script text goes to the
 * executeScript delegate given at construction, so one invocator serves one callback id.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    public class CallbackInvocator
    {
        private readonly string callbackId;
        private readonly Action<string> executeScript;

        public CallbackInvocator(string callbackId, Action<string> executeScript)
        {
            this.callbackId = callbackId;
            this.executeScript = executeScript;
        }

        /// <summary>
        /// A CordovaErrorException reports its own ErrorMessage and is not rethrown. Any other
        /// exception reports errorCode as the message and is rethrown inside the started task,
        /// after the error callback has run.
        /// </summary>
        public void Execute(Func<object> toExecute, int errorCode, bool keepCallback = false)
        {
            TaskFactories.SynchronizationContextFactory.StartNew(() =>
            {
                try
                {
                    var result = toExecute();
                    Success(result, keepCallback);
                }
                catch (CordovaErrorException exception)
                {
                    Error(CordovaPluginResultStatus.Error, exception.ErrorMessage);
                }
                catch (Exception exception)
                {
                    Error(CordovaPluginResultStatus.Error, errorCode);
                    throw;
                }
            });
        }

        /// <summary>
        /// Runs toExecute like the untyped form; a failure without a code of its own reports errorCode,
        /// 0 (unknown error) when none is given.
        /// </summary>
        public void Execute<T>(Func<T> toExecute, int errorCode = 0, bool keepCallback = false)
        {
            // The cast makes the lambda a Func<object>, so the call binds to the non-generic
            // overload, which holds the real work.
            this.Execute(() => (object)toExecute(), errorCode, keepCallback);
        }

        public void Success(object data)
        {
            Success(data, false);
        }

        /// <summary>
        /// keepCallback is passed through so a repeating call can leave the page-side callback
        /// registered; Error always sends false.
        /// </summary>
        public void Success(object data, bool keepCallback)
        {
            const string CallbackFunctionFormat = "cordova.callbackSuccess('{0}',{1});";
            ExecuteCallback(CordovaPluginResultStatus.OK, keepCallback, data, CallbackFunctionFormat);
        }

        public void Error(CordovaPluginResultStatus status, object message)
        {
            const string CallbackFunctionFormat = "cordova.callbackError('{0}',{1});";
            ExecuteCallback(status, false, message, CallbackFunctionFormat);
        }

        public void ExecuteCallback(CordovaPluginResultStatus status, bool keepCallback, object message, string callbackFormatString)
        {
            var serializer = new JsonSerializer();

            var stringBuilder = new StringBuilder();

            using (var stringWriter = new System.IO.StringWriter(stringBuilder))
            {
                // Example: callback id "Camera1" with Success("abc") yields
                // cordova.callbackSuccess('Camera1',{"status":…,"message":"abc","keepCallback":false});
                // where status is written however the serializer renders the enum.
                var resultStatus = new { status, message, keepCallback };
                serializer.Serialize(stringWriter, resultStatus);
                var jsonObject = stringWriter.ToString();

                var callbackFormattedString = string.Format(callbackFormatString, this.callbackId, jsonObject);
                this.executeScript(callbackFormattedString);
            }
        }
    }
}
