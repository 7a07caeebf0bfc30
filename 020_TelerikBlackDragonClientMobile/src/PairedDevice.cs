/*
 * Represents a device by its identifier and display name. Equality and the hash code use only the
 * identifier, so two instances for the same device with different display names are equal.
 */
using System;

namespace Telerik.BlackDragon.Client.Mobile
{
    public class PairedDevice : IDevice, IEquatable<IDevice>
    {
        private readonly string identifier;
        private readonly string displayName;

        public string Identifier { get { return this.identifier; } }

        public string DisplayName { get { return this.displayName; } }

        public PairedDevice(string identifier, string displayName)
        {
            this.identifier = identifier;
            this.displayName = displayName;
        }

        public bool Equals(IDevice device)
        {
            if (ReferenceEquals(this, device))
            {
                return true;
            }

            if (ReferenceEquals(null, device))
            {
                return false;
            }

            // object.Equals accepts a null identifier on either side, and any IDevice
            // implementation with the same identifier compares equal.
            return object.Equals(this.identifier, device.Identifier);
        }

        public override bool Equals(object other)
        {
            return Equals(other as IDevice);
        }

        public override int GetHashCode()
        {
            return this.identifier.GetHashCode();
        }
    }
}
