/*
 * Builds the device list from the default definitions shipped in the deployment content folder,
 * followed by custom definitions from the user's local application data folder. When no custom
 * file exists there, the shipped custom definitions are used and copied to that location, so later
 * runs read the user's copy. Parsing goes through DeviceDefinitionJsonConverter with the imported
 * factory, and entries that deserialize to null are dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Telerik.BlackDragon.Common.Helpers;
using Newtonsoft.Json;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    [Export(typeof(ISimulatorDeviceDefinitionsService))]
    public class SimulatorDeviceDefinitionsService : ISimulatorDeviceDefinitionsService
    {
        const string DefaultDefinitionsFileName = "DefaultDeviceDefinitions.json";
        const string CustomDefinitionsFileName = "CustomDeviceDefinitions.json";

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public SimulatorDeviceDefinitionFactory SimulatorDeviceDefinitionFactory { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public IEnumerable<ISimulatorDeviceDefinition> LoadDeviceDefinitions()
        {
            // ToList runs the deferred filter now and gives a list that AddRange can extend.
            var definitions = this.LoadDefaultDefinitions(DefaultDefinitionsFileName).ToList();

            string definitionsPath = Path.Combine(FileSystemConstants.LocalApplicationDataFolderPath, CustomDefinitionsFileName);

            if (this.FileSystemHelper.FileExists(definitionsPath))
            {
                // Any error from the user's file is logged, not only JSON errors, and the default
                // definitions are still returned.
                try
                {
                    var customDeviceDefinitions = this.LoadDefinitionsFromFile(definitionsPath);
                    definitions.AddRange(customDeviceDefinitions);
                }
                catch (Exception e)
                {
                    this.Logger.LogException(e);
                }
            }
            else
            {
                // The shipped custom definitions are loaded and then copied to the user's folder,
                // so the next call takes the branch above.
                var defaultCustomDefinitions = this.LoadDefaultDefinitions(CustomDefinitionsFileName);
                definitions.AddRange(defaultCustomDefinitions);
                this.SaveDefaultCustomDefinitionsToFile(definitionsPath);
            }

            return definitions;
        }

        private IEnumerable<ISimulatorDeviceDefinition> LoadDefaultDefinitions(string fileName)
        {
            string deployFilePath = Path.Combine(WebBrowserResourcesHelper.DeploymentContentDirectory, fileName);
            return this.LoadDefinitionsFromFile(deployFilePath);
        }

        private IEnumerable<ISimulatorDeviceDefinition> LoadDefinitionsFromFile(string filePath)
        {
            try
            {
                // Load device definitions filePath
                var definitionsJSON = this.FileSystemHelper.ReadFileAsText(filePath);

                var json = new DeviceDefinitionJsonConverter(this.SimulatorDeviceDefinitionFactory);
                var devices = JsonConvert.DeserializeObject<IEnumerable<ISimulatorDeviceDefinition>>(definitionsJSON, json);

                // Where is deferred, so the null filter runs only when the sequence is enumerated.
                return devices.Where(x => x != null);
            }
            catch(JsonException exc)
            {
                this.Logger.LogException(exc);
                return Enumerable.Empty<ISimulatorDeviceDefinition>();
            }
        }

        private void SaveDefaultCustomDefinitionsToFile(string filePath)
        {
            var definitionsSourceFilePath = Path.Combine(WebBrowserResourcesHelper.DeploymentContentDirectory, CustomDefinitionsFileName);

           this.FileSystemHelper.Copy(definitionsSourceFilePath, filePath);
        }
    }
}
