/*
 * Holds per-user solution values, the start-up project and build configuration, as data members
 * that are left out when null.
 */
using System.Runtime.Serialization;
using Telerik.BlackDragon.Common.Settings;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Modules.Settings
{
    /// <summary>
    /// Encapsulates the solution-level settings.
    /// </summary>
    [SettingExport(SettingScope.SolutionUser)]
    public class SolutionSettings : ISettingObject, ISolutionSettings
    {
        [DataMember(EmitDefaultValue = false, Order = 1)]
        public string StartUpProject { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 2)]
        public string BuildConfiguration { get; set; }

        /// <summary>
        /// New instances start with "Debug", which the diff-merge service's CreateNewInstance also
        /// relies on through this public constructor.
        /// </summary>
        public SolutionSettings()
        {
            this.BuildConfiguration = "Debug";
        }
    }
}
