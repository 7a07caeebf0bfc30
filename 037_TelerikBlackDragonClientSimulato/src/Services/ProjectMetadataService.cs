/*
 * Loads project metadata from the JSON project file at the configured base path on the first
 * request and returns the same provider afterwards.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common.Projects;
using IMetadataProvider = Telerik.BlackDragon.Common.IMetadataProvider;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    [Export(typeof(IProjectMetadataService))]
    internal class ProjectMetadataService : IProjectMetadataService
    {
        private readonly Lazy<IMetadataProvider> projectMatadataCache;

        [Import]
        public Telerik.BlackDragon.Client.Mobile.SimulatorConfiguration SimulatorConfiguration { get; set; }

        public ProjectMetadataService()
        {
            // Lazy defers the load until GetProjectMetadata, after composition has set
            // SimulatorConfiguration, which the constructor runs too early to see. In the default
            // thread-safe mode, concurrent first calls load once, and an exception from the load
            // is rethrown on later calls.
            this.projectMatadataCache = new Lazy<IMetadataProvider>(this.GetProjectMetadataCore);
        }

        public IMetadataProvider GetProjectMetadata()
        {
            return this.projectMatadataCache.Value;
        }

        private IMetadataProvider GetProjectMetadataCore()
        {
            var filePath = this.SimulatorConfiguration.BasePath;
            var metadataProvider = JsonProjectFileFactory.Load(filePath);

            return metadataProvider;
        }
    }
}
