/*
 * Composes the lifetime controller and lifetime service, looked up by name in the package's
 * assembly, with a fake package, logger and configuration. It then installs a service locator over
 * the container. Resolving IController creates the controller as the package's import would. The
 * test subscribes to the IApplicationService events and drives TestPackage's Initialize and
 * Dispose, expecting Startup, then Exiting, then Exited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.BlackDragon.Tests.Fakes;
using Telerik.Ice.Client.Configuration;
using Xunit;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// The package's Initialized and Disposing start and end the application lifetime that the
    /// controllers wait for.
    /// </summary>
    [Collection("ServiceLocator")]
    public class PackageLifetimeTests
    {
        [Fact]
        public void ThePackageStartsAndEndsTheApplication()
        {
            var parts = typeof(FilteringDirectoryCatalog).Assembly;
            var catalog = new TypeCatalog(
                parts.GetType("Telerik.BlackDragon.Client.Controllers.PackageLifetimeController", true),
                parts.GetType("Telerik.SelnoRex.Services.PackageLifetimeService", true));
            using (var container = new CompositionContainer(catalog))
            {
                var package = new TestPackage();
                // The fake general section answers with a loopback address.
                var general = Answers<IGeneralSection>.With(name => "http://127.0.0.1/");
                container.ComposeExportedValue<ISelnoRex>(package);
                // The logger answers every call with null.
                container.ComposeExportedValue(Answers<ILogger>.With(name => null));
                container.ComposeExportedValue(Answers<IConfigurationService>.With(name => general));
                // ServiceLocator.Current is global; parts that resolve through it get this
                // container, which is why the class shares the ServiceLocator collection.
                ServiceLocator.Current = new CompositionServiceLocator(container);

                // What the package's import of the controllers does when it is composed.
                container.GetExportedValues<IController>();
                // The events are subscribed after the controller exists but before Initialize, so
                // Startup cannot be missed.
                var application = container.GetExportedValue<IApplicationService>();
                var raised = new List<string>();
                application.Startup += (sender, e) => raised.Add("Startup");
                application.Exiting += (sender, e) => raised.Add("Exiting");
                application.Exited += (sender, e) => raised.Add("Exited");

                package.Initialize();
                package.Dispose();

                // Each event must be raised exactly once and in this order.
                Assert.Equal(new[] { "Startup", "Exiting", "Exited" }, raised);
            }
        }
    }
}
