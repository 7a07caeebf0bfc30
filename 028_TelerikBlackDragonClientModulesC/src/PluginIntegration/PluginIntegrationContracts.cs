/*
 * Collects public contract-name strings for the plugin-integration wizard. They name a page view
 * model, a general page item, the Eqatec and AppFeedback pages and their page items, and the
 * default, project, code-snippet and variable-configuration pages. Each value is a fixed literal,
 * so code that refers to these names should use the constants rather than repeat the strings.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    public static class PluginIntegrationContracts
    {
        public const string PageViewModel = "PluginIntegrationPageViewModel";

        public const string PageItem = "PluginIntegrationPageItem";

        public const string EqatecPage = "EqatecPluginIntegrationPage";

        public const string EqatecPageItem = "EqatecPluginIntegrationPageItem";

        public const string AppFeedbackPage = "AppFeedbackPluginIntegrationPage";

        public const string AppFeedbackPageItem = "AppFeedbackPluginIntegrationPageItem";

        public const string DefaultPage = "PluginIntegrationDefaultWizardPage";

        public const string ProjectPage = "PluginIntegrationProjectWizardPage";

        public const string CodeSnippetsPage = "PluginIntegrationCodeSnippetsPage";

        public const string ConfigureVariablesPage = "PluginIntegrationConfigureVariablesPage";
    }
}
