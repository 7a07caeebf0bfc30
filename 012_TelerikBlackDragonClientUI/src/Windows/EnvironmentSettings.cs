/*
 * Declares the user-only environment options as a data contract with an empty namespace, so each
 * member marked DataMember is stored under its property name.
 */
using System.Runtime.Serialization;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.UI.Windows
{
    /// <summary>
    /// The user's environment options that <see cref="EnvironmentSettingsViewModel"/> edits.
    /// </summary>
    [DataContract(Namespace = "")]
    [SettingExport(SettingScope.UserOnly)]
    public class EnvironmentSettings : ISettingObject
    {
        [DataMember]
        public bool TrackActiveItem { get; set; }

        /// <summary>
        /// No default is set here, so a new instance holds 0 until a stored value is loaded.
        /// </summary>
        [DataMember]
        public int MaxNumberOfTabsInFindResults { get; set; }
    }
}
