/*
 * A MEF-exported TypeScript settings page; its view model arrives through a write-only import that
 * passes it on to the base class ViewModel.
 */
using Telerik.BlackDragon.Client.UI.Settings;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.UI.Windows
{
    [Export]
    public partial class TypeScriptSettingsView : ConfigurationPageViewBase
    {
        public TypeScriptSettingsView()
        {
            InitializeComponent();
        }

        [Import]
        public TypeScriptSettingsViewModel TypeScriptSettingsViewModel
        {
            set { ViewModel = value; }
        }
    }
}
