using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Services;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.BlackDragon.Common.ServiceModel.Http;
using Telerik.BlackDragon.Tests.Fakes;
using Telerik.Ice.Client.Configuration;
using Xunit;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// A failed update download is told in a notice whose text reads whole.
    /// </summary>
    [Collection("Process-wide state")]
    public class UpdateDownloadTests
    {
        [Fact]
        public async Task AFailedDownloadIsNoticedInPlainWords()
        {
            var catalog = new TypeCatalog(typeof(MenuCommandBase).Assembly.GetType("Telerik.BlackDragon.Client.Services.UpdateService", true));
            var previousLocator = ServiceLocator.Current;
            using (var container = new CompositionContainer(catalog))
            {
                Notification notice = null;
                var general = Answers<IGeneralSection>.With(call => "http://127.0.0.1");
                container.ComposeExportedValue(Answers<IConfigurationService>.With(call => general));
                container.ComposeExportedValue(Answers<IRemoteFileHelper>.With(call => Task.FromException(new TimeoutException())));
                container.ComposeExportedValue(Answers<INotificationService>.With(call => notice = (Notification)call.GetArg(0)));
                container.ComposeExportedValue(Answers<IProgressMonitor>.With(call => Answers<IInteractiveTaskDescriptor>.Nothing()));
                container.ComposeExportedValue(Answers<IProgressDialogService>.Nothing());
                container.ComposeExportedValue(Answers<IHttpClientFactory>.Nothing());
                container.ComposeExportedValue(Answers<ILogger>.Nothing());
                container.ComposeExportedValue(TaskScheduler.Default);
                ServiceLocator.Current = new CompositionServiceLocator(container);
                try
                {
                    await container.GetExportedValue<IUpdateService>().DownloadVsixAndPromptToInstallAsync();
                }
                finally
                {
                    ServiceLocator.Current = previousLocator;
                }

                Assert.DoesNotContain("{", notice.Content);
            }
        }
    }
}
