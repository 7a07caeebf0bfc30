/*
 * Answers the app's Cordova notification calls: alert, confirm and prompt dialogs, vibrate and
 * beep. The constructor registers each handler in the base class's methods table under its Cordova
 * action name. The dialog handlers parse the JSON argument array and show the dialog through
 * NotificationService. They report back through the invocator only while a simulator is loaded;
 * otherwise they do nothing. Beep plays sounds on a background task that Reset can cancel through
 * the shared cancellationTokenSource field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Simulator.Properties;
using Telerik.BlackDragon.Client.Simulator.Services;
using Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Common.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    /// <summary>
    /// A sensor that handles notifications.
    /// Also handles gets the current vibration state and allows a vibrating response.
    /// </summary>
    public class NotificationSensor : SimulatorSensorBase
    {
        /// <summary>
        /// The service name the JavaScript side uses to route calls to this sensor.
        /// </summary>
        private const string SensorServiceName = "Notification";

        private const string AlertMethodName = "alert";
        private const string ConfirmMethodName = "confirm";
        private const string PromptMethodName = "prompt";
        private const string VibrateMethodName = "vibrate";
        private const string BeepMethodName = "beep";

        /// <summary>
        /// Holds the token source of the most recent Beep; it is null when no beep loop is running.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Gets or sets the notification service used for showing the notifications.
        /// </summary>
        [Import]
        public INotificationService NotificationService { get; set; }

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
        /// Initializes a new instance of the <see cref="NotificationSensor"/> class.
        /// </summary>
        public NotificationSensor()
        {
            // The keys must match the action names the JavaScript plugin sends; the values are the
            // handlers below.
            this.methods.AddRange(
                new Dictionary<string, Action<CallbackInvocator, string>>
                {
                    { AlertMethodName, this.Alert },
                    { ConfirmMethodName, this.Confirm },
                    { PromptMethodName, this.Prompt },
                    { VibrateMethodName, this.Vibrate },
                    { BeepMethodName, this.Beep }
                });
        }

        /// <summary>
        /// Resets the sensor.
        /// </summary>
        public override void Reset()
        {
            // Stops a running beep loop between beeps; it has no effect on open dialogs.
            if (this.cancellationTokenSource != null)
            {
                this.cancellationTokenSource.Cancel();
            }
        }

        private async void Alert(CallbackInvocator invocator, string arguments)
        {
            IWebBrowser simulatorGuest;
            // Without a loaded simulator, no dialog is shown and neither success nor error is sent
            // back.
            if (this.SimulatorLoadService.TryGetSimulator(out simulatorGuest))
            {
                var messageArgument = JArray.Parse(arguments);
                string message = messageArgument[ArgumentIndex.SecondArgument].ToString();
                // The caption is read from the first argument and the message from the second,
                // with the button caption third.
                string caption = messageArgument[ArgumentIndex.FirstArgument].ToString();
                string buttonCaption = messageArgument[ArgumentIndex.ThirdArgument].ToString();

                await this.NotificationService.Show(message, caption, buttonCaption).ExecuteIgnoreCanceledExceptionAsync();

                // An alert reports success with an empty string once the dialog completes.
                invocator.Success(string.Empty);
            }
        }

        private async void Confirm(CallbackInvocator invocator, string arguments)
        {
            IWebBrowser simulatorGuest;
            if (this.SimulatorLoadService.TryGetSimulator(out simulatorGuest))
            {
                var messageArgument = JArray.Parse(arguments);
                string message = messageArgument[ArgumentIndex.SecondArgument].ToString();
                string caption = messageArgument[ArgumentIndex.FirstArgument].ToString();

                string[] buttonCaptions;

                // Button captions may arrive as a JSON array or as one comma-separated string. For
                // example, "OK,Cancel" becomes ["OK","Cancel"]. Split does not trim, so "OK,
                // Cancel" keeps the leading space in " Cancel".
                if (messageArgument[ArgumentIndex.ThirdArgument] is JArray)
                {
                    buttonCaptions = JsonConvert.DeserializeObject<string[]>(messageArgument[ArgumentIndex.ThirdArgument].ToString());
                }
                else
                {
                    buttonCaptions = messageArgument[ArgumentIndex.ThirdArgument].ToString().Split(',');
                }
                NotificationDialogResult result =
                    await this.NotificationService.Show(message, caption, buttonCaptions).ExecuteIgnoreCanceledExceptionAsync();

                // A null result is passed on as a null index, which InvocatorCallbackHandle
                // reports as a canceled operation.
                int? buttonIndex = (result == null) ? null : result.ButtonIndex;

                this.InvocatorCallbackHandle(invocator, buttonIndex);
            }
        }

        private async void Prompt(CallbackInvocator invocator, string arguments)
        {
            IWebBrowser simulatorGuest;
            if (this.SimulatorLoadService.TryGetSimulator(out simulatorGuest))
            {
                var messageArgument = JArray.Parse(arguments);
                string message = messageArgument[ArgumentIndex.SecondArgument].ToString();
                string caption = messageArgument[ArgumentIndex.FirstArgument].ToString();
                // The fourth argument is the submit caption, passed separately from the third
                // argument, a JSON array of button captions.
                string submitButtonCaption = messageArgument[ArgumentIndex.FourthArgument].ToString();

                string[] buttonCaptions = JsonConvert.DeserializeObject<string[]>(messageArgument[ArgumentIndex.ThirdArgument].ToString());

                NotificationDialogResult result =
                  await this.NotificationService.Show(message, caption, submitButtonCaption, false, true, buttonCaptions).ExecuteIgnoreCanceledExceptionAsync();

                // The property names buttonIndex and input1 become the field names of the object
                // the app's callback receives.
                var promptResultModel = result == null ? null : new { buttonIndex = result.ButtonIndex, input1 = result.Message };
                this.InvocatorCallbackHandle(invocator, promptResultModel);
            }
        }

        /// <summary>
        /// Null data means the dialog produced no result; the error callback then receives the
        /// canceled-operation message.
        /// </summary>
        private void InvocatorCallbackHandle(CallbackInvocator invocator, dynamic data)
        {
            if (data != null)
            {
                invocator.Success(data);
            }
            else
            {
                invocator.Error(CordovaPluginResultStatus.Error, Resources.CallbackOperationCanceledErrorMessage);
            }
        }

        /// <summary>
        /// No success or error callback is sent for vibrate.
        /// </summary>
        private void Vibrate(CallbackInvocator invocator, string arguments)
        {
            this.NotificationService.Vibrate();
        }

        private void Beep(CallbackInvocator invocator, string arguments)
        {
            var beepArguments = JArray.Parse(arguments);
            // The first argument is the beep count. For example, [3] beeps three times, while zero
            // or a negative count gives no beeps; no callback is sent.
            var beepTimes = (int)beepArguments[ArgumentIndex.FirstArgument];

            // A new token source replaces any previous one, so Reset cancels only the latest beep
            // loop.
            this.cancellationTokenSource = new CancellationTokenSource();
            CancellationToken token = this.cancellationTokenSource.Token;

            // Beeps run off the calling thread because Console.Beep blocks until each sound ends.
            // Passing the token also keeps the task from starting if it is canceled first.
            Task.Run(() =>
            {
                for (int i = 0; i < beepTimes; i++)
                {
                    // Cancellation is checked before each beep, so Reset stops the loop after the
                    // current sound.
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }

                    Console.Beep();
                }

                // The field is cleared when the loop ends, whether by finishing or by
                // cancellation.
                this.cancellationTokenSource = null;
            }, token);
        }
    }
}
