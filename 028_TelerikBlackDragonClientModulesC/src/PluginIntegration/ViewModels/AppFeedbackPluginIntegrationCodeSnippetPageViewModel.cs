/*
 * Supplies the code snippet shown on the AppFeedback integration page. The base class calls
 * GetCodeSnippet with a non-empty project key, and this method reads the embedded JavaScript
 * template and inserts the key. The export attribute carries the page's name, description,
 * documentation path and image.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.Helpers;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    [PageItemViewModelExport(
        typeof(AppFeedbackPluginIntegrationCodeSnippetPageViewModel),
        "PluginIntegrationPageViewModel",
        new[]
        {
            "Insert the provided code snippet into your onDeviceReady success callback code and start making calls to the AppFeedback service. "
            + "This code initializes the AppFeedback plugin and connects to your AppFeedback project with its unique API key to retrieve and store feedback data.",
            "You can later get the API key by opening your AppFeedback project in the browser and navigating to its API key section."
        },
        Name = "Initialize the Service",
        Description = "The project key is the unique identifier that your app uses to connect and consume the AppFeedback service.",
        DocumentationPath = "/using-appbuilder-plugin",
        ImageName = "appfb")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AppFeedbackPluginIntegrationCodeSnippetPageViewModel : PluginIntegrationCodeSnippetPageViewModelBase
    {
        protected override string GetCodeSnippet(string projectKey)
        {
            var codeSnippetTemplate = CodeSnippetTemplatesHelper.GetCodeSnippetTemplate("feedbackPluginIntegrationCodeSnippetTemplate.js");

            // String.Replace is ordinal and replaces every occurrence of the placeholder, so a
            // template that uses {projectKey} twice gets the key in both places; the template is
            // read from resources again on each call.
            var codeSnippet = codeSnippetTemplate.Replace("{projectKey}", projectKey);

            return codeSnippet;
        }
    }
}
