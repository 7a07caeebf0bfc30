using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels;
using Xunit;

namespace Telerik.BlackDragon.Tests.PackageManagement
{
    /// <summary>
    /// The last page of the plugin integration wizard: the code snippet is read from the template the module ships
    /// and carries the project key the wizard navigated with.
    /// </summary>
    public class PluginIntegrationTests
    {
        [Fact]
        public void TheSnippetPagesFillTheirTemplatesWithTheProjectKey()
        {
            var feedback = new AppFeedbackPluginIntegrationCodeSnippetPageViewModel();
            var analytics = new EqatecPluginIntegrationCodeSnippetPageViewModel();

            feedback.OnNavigating("feedback-key");
            analytics.OnNavigating("analytics-key");

            Assert.Contains("'feedback-key'", feedback.CodeSnippet);
            Assert.Contains("'analytics-key'", analytics.CodeSnippet);
            Assert.DoesNotContain("{projectKey}", feedback.CodeSnippet + analytics.CodeSnippet);
        }
    }
}
