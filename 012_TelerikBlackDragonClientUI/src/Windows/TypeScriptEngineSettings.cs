using System.Runtime.Serialization;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.UI.Windows
{
    /// <summary>
    /// The text editor's TypeScript option that <see cref="TypeScriptSettingsViewModel"/> edits. Settings are
    /// stored under their type's name, so it is not named TypeScriptSettings: the package's own TypeScript page
    /// keeps its settings under that name.
    /// </summary>
    [DataContract(Namespace = "")]
    [SettingExport(SettingScope.UserOnly)]
    public class TypeScriptEngineSettings : ISettingObject
    {
        [DataMember]
        public bool EnableTypeScriptEngine { get; set; }
    }
}
