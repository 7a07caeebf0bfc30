/*
 * Wizard pages for configuring plugin variables, one per plugin wizard. Each subclass imports the
 * IPluginIntegrationService registered under its plugin's contract name. After composition, the
 * base wraps that service in a new view model and uses it as DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.PluginIntegration
{
    public abstract partial class PluginIntegrationConfigureVariablesPage : WizardPage, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// The default page also passes these sizes to its view model, so changing them affects
        /// both pages.
        /// </summary>
        public const int ConfigureVariablesWidth = 560;
        public const int ConfigureVariablesHeight = 150;

        protected abstract IPluginIntegrationService PluginIntegrationService { get; set; }

        public PluginIntegrationConfigureVariablesPage()
        {
            this.Width = ConfigureVariablesWidth;
            this.Height = ConfigureVariablesHeight;

            this.InitializeComponent();
        }

        /// <summary>
        /// Runs after composition has set PluginIntegrationService, so the service is already
        /// present when the view model is built. Each page instance gets its own view model.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.DataContext = new PluginIntegrationConfigureVariablesPageViewModel(this.PluginIntegrationService);
        }
    }

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [WizardPageExport("EqatecPluginIntegrationPage", "PluginIntegrationConfigureVariablesPage")]
    public class EqatecPluginIntegrationConfigureVariablesPage : PluginIntegrationConfigureVariablesPage
    {
        /// <summary>
        /// The contract name decides which plugin's service this page configures.
        /// </summary>
        [Import("com.telerik.plugin.telerikanalytics")]
        protected override IPluginIntegrationService PluginIntegrationService { get; set; }
    }

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [WizardPageExport("AppFeedbackPluginIntegrationPage", "PluginIntegrationConfigureVariablesPage")]
    public class AppFeedbackPluginIntegrationConfigureVariablesPage : PluginIntegrationConfigureVariablesPage
    {
        [Import("com.telerik.feedback")]
        protected override IPluginIntegrationService PluginIntegrationService { get; set; }
    }
}
