/*
 * Composes the consent view model alone, found by name in the client assembly, with a fake user
 * settings service that hands out one AnalyticsSettings object and counts saves. The test reads
 * OkCommand and TrackFeatureUsage by reflection and checks that OK is disabled at first. It then
 * sets a choice, runs OK, and checks both the stored setting and that it was saved once.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Analytics;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Settings;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.Analytics
{
    /// <summary>
    /// The consent dialog's view model: OK waits for a choice, then stores it in the user's settings.
    /// </summary>
    public class AnalyticsConsentTests
    {
        [Fact]
        public void OkStoresTheUsersChoiceOnceOneIsMade()
        {
            var analyticsSettings = new AnalyticsSettings();
            var userSettings = Answers<ISettings>.With(call => analyticsSettings);
            var saves = 0;
            // GetType with true throws if the type is not there, failing the test at once.
            var viewModelType = typeof(FilteringDirectoryCatalog).Assembly.GetType("Telerik.BlackDragon.Client.Analytics.ViewModels.AnalyticsConsentViewModel", true);
            using (var container = new CompositionContainer(new TypeCatalog(viewModelType)))
            {
                container.ComposeExportedValue(Answers<IUserSettingsService>.With(call =>
                {
                    // SaveSettings is counted and finishes at once, GetSettings returns the
                    // settings wrapper, and any other call gets null.
                    if (call.MethodName == "SaveSettings")
                    {
                        saves++;
                        return Task.CompletedTask;
                    }

                    return call.MethodName == "GetSettings" ? Task.FromResult(userSettings) : null;
                }));
                var viewModel = container.GetExports(viewModelType, null, null).Single().Value;
                var ok = (ICommand)viewModelType.GetProperty("OkCommand").GetValue(viewModel);

                // No choice has been made yet, so OK can't run.
                Assert.False(ok.CanExecute(null));

                viewModelType.GetProperty("TrackFeatureUsage").SetValue(viewModel, false);
                ok.Execute(null);

                // Assert.False on a nullable fails for null as well as for true, so this shows the
                // choice reached the stored settings.
                Assert.False(analyticsSettings.TrackFeatureUsage);
                Assert.Equal(1, saves);
            }
        }
    }
}
