using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.ServiceLocation;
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
        /// <summary>
        /// Answers every call of an interface with the value the function gives for the method's name.
        /// </summary>
        private class Answers<T> : RealProxy
        {
            private readonly Func<string, object> answer;

            public Answers(Func<string, object> answer)
                : base(typeof(T))
            {
                this.answer = answer;
            }

            public static T With(Func<string, object> answer) => (T)new Answers<T>(answer).GetTransparentProxy();

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                return new ReturnMessage(this.answer(call.MethodName), null, 0, call.LogicalCallContext, call);
            }
        }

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
                var general = Answers<IGeneralSection>.With(name => "http://127.0.0.1/");
                container.ComposeExportedValue<ISelnoRex>(package);
                container.ComposeExportedValue(Answers<ILogger>.With(name => null));
                container.ComposeExportedValue(Answers<IConfigurationService>.With(name => general));
                ServiceLocator.Current = new CompositionServiceLocator(container);

                // What the package's import of the controllers does when it is composed.
                container.GetExportedValues<IController>();
                var application = container.GetExportedValue<IApplicationService>();
                var raised = new List<string>();
                application.Startup += (sender, e) => raised.Add("Startup");
                application.Exiting += (sender, e) => raised.Add("Exiting");
                application.Exited += (sender, e) => raised.Add("Exited");

                package.Initialize();
                package.Dispose();

                Assert.Equal(new[] { "Startup", "Exiting", "Exited" }, raised);
            }
        }
    }
}
