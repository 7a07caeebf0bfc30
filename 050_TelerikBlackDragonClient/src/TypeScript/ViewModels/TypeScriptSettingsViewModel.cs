/*
 * Wraps the ShouldCompileTypeScript flag of TypeScriptSettings as a bindable property for a
 * settings page. Because of the NonShared policy, MEF builds a new view model for every import.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.TypeScript.Settings;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.TypeScript.ViewModels
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class TypeScriptSettingsViewModel : ConfigurationPageViewModelBase<TypeScriptSettings>
    {
        public bool ShouldCompileTypeScript
        {
            get
            {
                return this.SettingsObject.ShouldCompileTypeScript;
            }

            set
            {
                // The setter writes and raises PropertyChanged only when the value changes. The
                // string passed must match the property name for bindings to update.
                if (this.SettingsObject.ShouldCompileTypeScript != value)
                {
                    this.SettingsObject.ShouldCompileTypeScript = value;
                    this.RaisePropertyChanged("ShouldCompileTypeScript");
                }
            }
        }
    }
}
