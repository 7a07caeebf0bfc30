/*
 * Code-behind for the TypeScript settings page. Its view model arrives by MEF property import and
 * is kept in the base ViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.TypeScript.ViewModels;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.TypeScript.Views
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class TypeScriptSettingsView : ConfigurationPageViewBase
    {
        [Import]
        public TypeScriptSettingsViewModel TypeScriptSettingsViewModel
        {
            // The as-cast yields null when ViewModel is unset or of another type.
            get { return this.ViewModel as TypeScriptSettingsViewModel; }
            set { ViewModel = value; }
        }

        public TypeScriptSettingsView()
        {
            InitializeComponent();
        }
    }
}
