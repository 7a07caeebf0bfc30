/*
 * Holds string names shared by plugin-integration code. Two public identifiers name the project
 * creation and project selection page items, and two internal names are the file names of
 * JavaScript code-snippet templates.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration
{
    public static class PluginIntegrationConstants
    {
        public const string PluginIntegrationProjectCreationPageItem = "PluginIntegrationProjectCreationPagePart";
        public const string PluginIntegrationProjectSelectionPageItem = "PluginIntegrationProjectSelectionPagePart";

        internal const string AnalyticsCodeSnippetTemplateFileName = "analyticsPluginIntegrationCodeSnippetTemplate.js";
        internal const string AppFeedbackCodeSnippetTemplateFileName = "feedbackPluginIntegrationCodeSnippetTemplate.js";
    }
}
