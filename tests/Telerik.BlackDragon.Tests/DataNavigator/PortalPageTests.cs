/*
 * Tests which portal pages a backend application's node in the data navigator opens. The node gets
 * the configuration service from a MEF container built from the node's own assembly, through a
 * small IServiceProvider. The faked remote sections resolve to a portal element that records every
 * property read. That element returns a folder that does not exist as the portal address, and "/"
 * plus the property name for every other property. Each test checks which path property the
 * navigation reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes;
using Telerik.BlackDragon.Common.Everlive.Configuration;
using Telerik.BlackDragon.Tests.Fakes;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;
using Telerik.Ice.Client.Configuration;
using Xunit;

namespace Telerik.BlackDragon.Tests.DataNavigator
{
    /// <summary>
    /// A backend application's node in the data navigator opens the application's pages of the portal, at the addresses
    /// the server's configuration gives.
    /// </summary>
    public class PortalPageTests
    {
        /// <summary>
        /// GetService returns the first export's value for the requested type, or null when there
        /// is none.
        /// </summary>
        private class ContainerServices : IServiceProvider
        {
            private readonly CompositionContainer container;

            public ContainerServices(CompositionContainer container)
            {
                this.container = container;
            }

            public object GetService(Type serviceType) => this.container.GetExports(serviceType, null, null).Select(export => export.Value).FirstOrDefault();
        }

        [Fact]
        public void EditRolesOpensTheRolesPageOfTheApplication()
        {
            var read = new List<string>();
            // The portal's address is a folder that does not exist, so opening the page starts nothing here.
            var portalUrl = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var portal = Answers<IPortalElement>.With(call =>
            {
                read.Add(call.MethodName);
                // For example, reading RolesPath returns "/RolesPath", and PortalUrl returns the
                // temporary folder.
                return call.MethodName == "get_PortalUrl" ? portalUrl : "/" + call.MethodName.Substring("get_".Length);
            });
            // Every call on the sections returns a section, and every call on that section returns
            // the same portal element.
            var sections = Answers<IRemoteSections>.With(call => Answers<IEverliveSection>.With(get => portal));
            var container = new CompositionContainer(new AssemblyCatalog(typeof(ApplicationNode).Assembly));
            // Only GetRemoteSectionsAsync is answered; every other call on the configuration
            // service returns null.
            container.ComposeExportedValue(Answers<IConfigurationService>.With(call => call.MethodName == "GetRemoteSectionsAsync" ? Task.FromResult(sections) : null));
            var node = new ApplicationNode(new ContainerServices(container), "acc", new Application { Id = Guid.NewGuid(), Name = "Shop" }, false);

            node.NavigateToRolesPage();

            // Opening the roles page reads RolesPath, and not the files page's FilesPath.
            Assert.Contains("get_RolesPath", read);
            Assert.DoesNotContain("get_FilesPath", read);
        }

        [Fact]
        public void ShowApplicationOpensTheProjectPageOfTheApplication()
        {
            var read = new List<string>();
            // A folder that does not exist serves as the portal address, as in the first test.
            var portalUrl = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var portal = Answers<IPortalElement>.With(call =>
            {
                read.Add(call.MethodName);
                return call.MethodName == "get_PortalUrl" ? portalUrl : "/" + call.MethodName.Substring("get_".Length);
            });
            var sections = Answers<IRemoteSections>.With(call => Answers<IEverliveSection>.With(get => portal));
            var container = new CompositionContainer(new AssemblyCatalog(typeof(ApplicationNode).Assembly));
            container.ComposeExportedValue(Answers<IConfigurationService>.With(call => call.MethodName == "GetRemoteSectionsAsync" ? Task.FromResult(sections) : null));
            var node = new ApplicationNode(new ContainerServices(container), "acc", new Application { Id = Guid.NewGuid(), Name = "Shop" }, false);

            node.NavigateToMainPage();

            // Opening the main page reads ProjectPath.
            Assert.Contains("get_ProjectPath", read);
        }
    }
}
