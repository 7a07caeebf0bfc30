/*
 * Drives the Windows Phone 8 app-manager publish view model with fakes built by Answers, each of
 * which answers any call through its lambda. The build manager and the publisher capture the call
 * they receive and return a finished success. The test sets the settings through OnNavigating and
 * then executes the build command. It checks that the build targets WP8, that the WP8 package and
 * the same settings reach the publisher, and that navigation moves to the download page without an
 * exception.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Publish;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Data.TamService;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.Mobile
{
    public class WindowsPhonePublishTests
    {
        [Fact]
        public void AnAppManagerPublishBuildsForWindowsPhoneAndUploadsThatPackageWithTheAdvancedSettings()
        {
            var properties = new Dictionary<string, string> { { "Framework", "Cordova" }, { "FrameworkVersion", "4.0.0" } };
            // GetProperty is answered from the dictionary, Configurations with an empty array, and
            // every other member with null.
            var metadata = Answers<IProjectMetadata>.With(call => call.MethodName == "GetProperty"
                ? properties.GetValueOrDefault((string)call.GetArg(0))
                : call.MethodName == "get_Configurations" ? new string[0] : null);
            // Apart from ProjectMetadata, every member of the context answers "Release".
            var context = Answers<IDeploymentContext>.With(call => call.MethodName == "get_ProjectMetadata" ? metadata : "Release");
            var package = new PackageBuildResult();
            // A successful summary whose only package is the WP8 one, so the publisher can be
            // checked for that exact instance.
            var summary = new BuildSummary
            {
                Status = TargetResultStatus.Success,
                LiveSyncToken = "token",
                BuildResultByPlatform = new Dictionary<DevicePlatform, PackageBuildResult> { { DevicePlatform.WP8, package } }
            };
            // Each is set to the Call the matching fake received, so its arguments can be read
            // afterwards.
            Call build = null, publish = null;
            NavigationEventArgs navigation = null;
            var viewModel = new PublishWP8TamViewModel
            {
                AnalyticsService = Answers<IAnalyticsService>.Nothing(),
                DeploymentContextProvider = Answers<IContextProvider<IDeploymentContext>>.With(call => context),
                BuildManager = Answers<IBuildManager>.With(call => { build = call; return Task.FromResult(summary); }),
                TamPublisher = Answers<ITamPublisher>.With(call => { publish = call; return Task.FromResult(PublishActionSummary.Success); })
            };
            var settings = new PublishSettings { IsPublished = true, IsPublic = true };
            viewModel.NavigationRequested += (sender, e) => navigation = e;

            viewModel.OnNavigating(settings);
            // The fakes return tasks that are already finished, and the assertions read the
            // captured calls as soon as Execute returns.
            viewModel.BuildCommand.Execute();

            Assert.Equal("WP8", ((BuildRequestData)build.GetArg(0)).Properties["Platform"]);
            Assert.Equal(new[] { DevicePlatform.WP8 }, build.GetArg(1));
            Assert.Same(package, publish.GetArg(0));
            Assert.Same(settings, publish.GetArg(1));
            Assert.Equal("PublishWizardTamDownloadPage", navigation.Identifier);
            // A null exception on the result passed to the download page marks the publish as
            // having succeeded.
            Assert.Null(((BuildResult)navigation.Data).Exception);
        }
    }
}
