/*
 * Exposes the TypeScript engine enable flag as a bindable property that reads and writes the
 * settings object from the base class, and is exported for MEF.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.UI.Windows
{
    [Export]
    public class TypeScriptSettingsViewModel : ConfigurationPageViewModelBase<TypeScriptEngineSettings>
    {
        public bool EnableTypeScriptEngine
        {
            get { return this.SettingsObject.EnableTypeScriptEngine; }
            set { this.SettingsObject.EnableTypeScriptEngine = value; }
        }
    }
}
