using System;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Device contract.
    /// </summary>
    public interface IDevice : IEquatable<IDevice>
    {
        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        /// <value>The device identifier.</value>
        string Identifier { get; }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>The display name.</value>
        string DisplayName { get; }
    }
}
