/*
 * Turns the device's syslog into log events for one device. Each line is matched against a regex
 * that keeps only framework console output, JS errors, warnings and errors. The matched part is
 * raised as a MobileLogEventArgs, and disposing the receiver ends the subscription.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using iMobileDeviceSharp;
using iMobileDeviceSharp.Transport;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    public class iOSLogReceiver : LogReceiverBase
    {
        /// <summary>
        /// Group 2 captures from the level tag on: a line such as "... Cordova ... &lt;Warning&gt;:
        /// x" yields "&lt;Warning&gt;: x". Notice lines pass only with CONSOLE LOG or JS ERROR;
        /// matching ignores case.
        /// </summary>
        private static readonly Regex regex = new Regex("^.*(AppBuilder|Cordova|NativeScript).*(<Notice>:.*(CONSOLE LOG|JS ERROR).*|<Warning>:.*|<Error>:.*)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private readonly iOSDevice device;
        private readonly IDisposable observableSubscriptionToken;

        internal iOSLogReceiver(iOSDevice device)
        {
            this.device = device;

            var syslog = from log in this.device.Syslog
                         let match = regex.Match(log)
                         where match.Success
                         select match.Groups[2].Value;
            observableSubscriptionToken = syslog
                                            .Subscribe(OnLogReceived, OnError);
        }

        private void OnLogReceived(string log)
        {
            base.RaiseLogReceived(new MobileLogEventArgs(this.device, log, string.Empty));
        }

        /// <summary>
        /// Errors from the syslog stream are swallowed, and under the Rx contract no more lines
        /// arrive on this subscription afterwards.
        /// </summary>
        private void OnError(Exception error)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.observableSubscriptionToken.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
