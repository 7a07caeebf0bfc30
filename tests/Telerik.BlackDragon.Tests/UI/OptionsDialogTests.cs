/*
 * Checks that the options dialog's save command closes it only after the settings store finishes
 * saving. The fake store returns a task the test completes by hand, so the dialog's state can be
 * checked before and after.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.Dialogs;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Settings;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.UI
{
    public class OptionsDialogTests
    {
        [Fact]
        public async Task SavingTheOptionsClosesTheDialogOnlyOnceTheSettingsAreStored()
        {
            var stored = new TaskCompletionSource<object>();
            var dialog = new UserConfigurationDialogViewModel
            {
                UserSettingsService = Answers<IUserSettingsService>.With(call => call.MethodName == "SaveSettings" ? stored.Task : null),
                ConfigurationDescriptorProvider = Answers<IConfigurationDescriptorProvider>.With(call =>
                    call.MethodName == "GetCategoryDescriptors" ? (object)new IConfigurationCategoryDescriptor[0] : new IConfigurationPageDescriptor[0]),
            };
            dialog.OnImportsSatisfied();
            var closed = new TaskCompletionSource<bool>();
            dialog.Closed += (sender, e) => closed.TrySetResult(true);

            dialog.SaveSettingsCommand.Execute(null);
            // The save task is still pending here, so Closed must not have fired yet.
            Assert.False(closed.Task.IsCompleted);

            stored.SetResult(null);
            Assert.Same(closed.Task, await Task.WhenAny(closed.Task, Task.Delay(10000)));
        }
    }
}
