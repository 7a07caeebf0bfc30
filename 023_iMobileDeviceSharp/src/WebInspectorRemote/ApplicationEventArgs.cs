/*
 * Event data that carries the Application an application-level event refers to.
 */
using System;

namespace iMobileDeviceSharp.WebInspectorRemote
{
    public class ApplicationEventArgs : EventArgs
    {
        public Application Application { get; private set; }

        internal ApplicationEventArgs(Application application)
        {
            this.Application = application;
        }
    }
}
