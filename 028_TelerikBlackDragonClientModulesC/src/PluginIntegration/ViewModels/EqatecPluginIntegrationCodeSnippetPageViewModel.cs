/*
 * Supplies the "Initialize the Service" page of the analytics integration wizard, which shows a
 * JavaScript snippet with the project key filled in. The page text, help path and image come from
 * the export attribute, and the base class calls GetCodeSnippet with the key.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.Helpers;
using Telerik.BlackDragon.Client.Mobile;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    /// <summary>
    /// The string array holds the paragraphs shown on the page, in order.
    /// </summary>
    [PageItemViewModelExport(typeof(EqatecPluginIntegrationCodeSnippetPageViewModel), "PluginIntegrationPageViewModel", new[] { "Insert the provided code snippet into your JavaScript code and start making calls to the Analytics service. This code creates the monitor object which collects, stores and submits the statistics data for your app.", "You can later get the same code snippet by opening your Analytics project in the browser and navigating to its Getting Started section." }, Name = "Initialize the Service", Description = "The project key is the unique identifier that your app uses to connect and consume the Analytics service.", DocumentationPath = "Analytics", ImageName = "analytics")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EqatecPluginIntegrationCodeSnippetPageViewModel : PluginIntegrationCodeSnippetPageViewModelBase
    {
        protected override string GetCodeSnippet(string projectKey)
        {
            var generalSnippet = CodeSnippetTemplatesHelper.GetCodeSnippetTemplate("analyticsPluginIntegrationCodeSnippetTemplate.js");
            // Replaces every "{projectKey}" in the template; a null key removes the placeholder
            // instead.
            return generalSnippet.Replace("{projectKey}", projectKey);
        }
    }
}
