/*
 * Carries the identifier and kind of a paired device for the listener's found and lost events.
 * Both values are fixed at construction.
 */
using System;

namespace iMobileDeviceSharp.Discovery.PairedDevices
{
    public class PairedDeviceEventArgs : EventArgs
    {
        private readonly string identifier;
        private readonly PairedDeviceType type;

        public string Identifier => this.identifier;

        public PairedDeviceType Type => this.type;

        public PairedDeviceEventArgs(string identifier, PairedDeviceType type)
        {
            this.identifier = identifier;
            this.type = type;
        }
    }
}
