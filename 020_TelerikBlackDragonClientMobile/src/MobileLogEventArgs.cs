/*
 * Carries one log line from a device to event subscribers: the source device, the message text and
 * its tag, all set once at construction.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using System;

    public class MobileLogEventArgs : EventArgs
    {
        public IDevice Device { get; private set; }

        public String Message { get; private set; }

        public String Tag { get; private set; }

        public MobileLogEventArgs(IDevice device, String message, String tag)
        {
            this.Device = device;
            this.Message = message;
            this.Tag = tag;
        }
    }
}
