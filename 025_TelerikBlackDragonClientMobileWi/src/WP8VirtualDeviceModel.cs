using System;


namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
    /// <summary>
    /// Represents the WP8 virtual device model.
    /// </summary>
    public class WP8VirtualDeviceModel : IEquatable<WP8VirtualDeviceModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WP8VirtualDeviceModel"/> class with the specified name.
        /// </summary>
        /// <param name="name">Emulator name.</param>
        public WP8VirtualDeviceModel(string name, string id)
        {
            this.Name = name;
            this.Id = id;
        }

        /// <summary>
        /// Gets the name of the emulator.
        /// </summary>
        public string Name { get; private set; }

        public string Id { get; private set; }

        public override int GetHashCode()
        {
            // Combines Name and Id with the usual 17/23 scheme, counting null as 0. For example,
            // both null gives 17*23*23 = 8993. Equal models always hash alike because Equals
            // compares the same two fields.
            int hash = 17;

            hash = hash * 23 + (this.Name != null ? this.Name.GetHashCode() : 0);
            hash = hash * 23 + (this.Id != null ? this.Id.GetHashCode() : 0);

            return hash;
        }

        public bool Equals(WP8VirtualDeviceModel other)
        {
            if (object.ReferenceEquals(null, other)) return false;
            if (object.ReferenceEquals(this, other)) return true;

            // object.Equals treats two nulls as equal, and the string comparison is ordinal and
            // case-sensitive.
            return object.Equals(this.Name, other.Name) && object.Equals(this.Id, other.Id);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as WP8VirtualDeviceModel);
        }
    }
}
