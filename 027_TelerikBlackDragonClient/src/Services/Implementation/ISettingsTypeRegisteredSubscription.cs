using System;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Services.Implementation
{
    /// <summary>
    /// Custom subscription for <see cref="ISettingsRegistrationService"/>.
    /// </summary>
    internal interface ISettingsTypeRegisteredSubscription
    {
        /// <summary>
        /// The action that should be performed when the assigned type is registered.
        /// </summary>
        Action Callback { get; }

        /// <summary>
        /// The type for which to wait for registration.
        /// </summary>
        Type Type { get; }

        /// <summary>
        /// Indicates whether the type has been registered or not.
        /// </summary>
        bool IsTypeRegistered { get; set; }

        /// <summary>
        /// The setting scope containing the type.
        /// </summary>
        SettingScope SettingScope { get; set; }
    }
}
