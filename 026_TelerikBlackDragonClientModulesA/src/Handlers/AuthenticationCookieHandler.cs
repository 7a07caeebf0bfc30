/*
 * Turns an escaped JSON string of cookie name/value pairs into Cookie objects and hands them to
 * CookiesReceived subscribers. Notify unescapes and parses the string, then RaiseCookiesReceived
 * scopes each cookie to path "/" on the host of the configured server address.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Handlers
{
    [Export]
    [ComVisible(true)]
    public class AuthenticationCookieHandler
    {
        public event EventHandler<AuthenticationCookieEventArgs> CookiesReceived;

        [Import]
        public IConfigurationService ConfigurationService { get; set; }

        public void Notify(string cookieString)
        {
            var unescapedString = Uri.UnescapeDataString(cookieString);
            // Expects a flat JSON object, e.g. {"sid":"x"} becomes one entry sid -> x.
            var cookieData = JsonConvert.DeserializeObject<IDictionary<string, string>>(unescapedString);

            this.RaiseCookiesReceived(cookieData);
        }

        private void RaiseCookiesReceived(IDictionary<string, string> cookieData)
        {
            // Copying the delegate keeps the check and the call on the same handler list; with no
            // subscribers, no cookies are built and the configuration is not read.
            var cookieReceivedEvent = this.CookiesReceived;

            if (cookieReceivedEvent != null)
            {
                var domain = new Uri(this.ConfigurationService.GeneralSection.ServerAddress).Host;
                var cookies = cookieData.Select(kvp => new Cookie(kvp.Key, kvp.Value, "/", domain));
                var args = new AuthenticationCookieEventArgs(cookies);

                cookieReceivedEvent(this, args);
            }
        }
    }
}
