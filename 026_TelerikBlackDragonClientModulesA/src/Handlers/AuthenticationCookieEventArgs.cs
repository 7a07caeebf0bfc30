using System;
using System.Collections.Generic;
using System.Net;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Handlers
{
    /// <summary>
    /// Encapsulates the cookie related data of an authentication cookie event.
    /// </summary> 
    public class AuthenticationCookieEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the authentication cookies in the current cookies collection.
        /// </summary>
        public IEnumerable<Cookie> Cookies { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationCookieEventArgs"/> class with the specified <paramref name="cookies"/>
        /// that indicate the current authentication cookies.
        /// </summary>
        /// <param name="cookies">The current authentication cookies.</param>
        public AuthenticationCookieEventArgs(IEnumerable<Cookie> cookies)
        {
            // The sequence is kept as passed in, with no copy and no null check, so readers see
            // any later changes to it.
            this.Cookies = cookies;
        }
    }
}
