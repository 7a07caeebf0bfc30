/*
 * Default first pages of the plugin integration wizards, one per plugin. After composition, the
 * base reads the active project from Solution Explorer. It then builds a view model from the
 * plugin's integration service, its own size, the configure-variables page size and the project's
 * app id. The view model's load work starts whenever the page is loaded, and any exceptions are
 * logged.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.PluginIntegration
{
    public abstract partial class PluginIntegrationDefaultPage : WizardPage, IPartImportsSatisfiedNotification
    {
        public const int DefaultWidth = 800;
        public const int DefaultHeight = 530;

        /// <summary>
        /// Set by each subclass from an import keyed by the plugin's contract name.
        /// </summary>
        protected abstract IPluginIntegrationService PluginIntegrationService { get; set; }

        [Import]
        public ISolutionExplorerSelectionService SolutionExplorerSelectionService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public PluginIntegrationDefaultPage()
        {
            this.InitializeComponent();
        }

        public void OnImportsSatisfied()
        {
            // Expects the active selection to belong to a WelmelinProjectNode whose
            // RemoteProjectInfo is set, since its AppId is read right away.
            var project = this.SolutionExplorerSelectionService.ActiveProject<WelmelinProjectNode>();
            var viewModel = new PluginIntegrationDefaultPageViewModel(this.PluginIntegrationService, DefaultWidth, DefaultHeight, PluginIntegrationConfigureVariablesPage.ConfigureVariablesWidth, PluginIntegrationConfigureVariablesPage.ConfigureVariablesHeight, project.RemoteProjectInfo.AppId);
            this.DataContext = viewModel;
            // WPF can raise Loaded more than once, for example when the page is shown again, so
            // OnPageLoaded may run several times for one view model.
            this.Loaded += (s, e) => viewModel.OnPageLoaded().LogExceptions(this.Logger); // page is loaded
        }
    }

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [WizardPageExport("EqatecPluginIntegrationPage", "PluginIntegrationDefaultWizardPage", isDefault: true)]
    public class EqatecPluginIntegrationDefaultPage : PluginIntegrationDefaultPage
    {
        [Import("com.telerik.plugin.telerikanalytics")]
        protected override IPluginIntegrationService PluginIntegrationService { get; set; }
    }

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [WizardPageExport("AppFeedbackPluginIntegrationPage", "PluginIntegrationDefaultWizardPage", isDefault: true)]
    public class AppFeedbackPluginIntegrationDefaultPage : PluginIntegrationDefaultPage
    {
        [Import("com.telerik.feedback")]
        protected override IPluginIntegrationService PluginIntegrationService { get; set; }
    }
}
