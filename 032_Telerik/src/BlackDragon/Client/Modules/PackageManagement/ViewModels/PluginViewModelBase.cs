/*
 * Base for plugin view models. It holds one plugin record of the given data type and exposes its
 * common fields as read-only properties that read the record on each access.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    public abstract class PluginViewModelBase<TPluginData> : ViewModelBase where TPluginData : IPluginData
    {
        private readonly TPluginData pluginData;
        public TPluginData Data { get { return this.pluginData; } }
        public string Identifier { get { return this.Data.Identifier; } }
        public string Name { get { return this.Data.Name; } }
        public string Url { get { return this.Data.Url; } }
        public string Description { get { return this.Data.Description; } }
        public string Version { get { return this.Data.Version; } }
        public IEnumerable<DevicePlatform> Platforms { get { return this.Data.Platforms; } }
        /// <summary>
        /// The record is stored as given, so each property reflects the record's current values
        /// rather than a copy.
        /// </summary>
        protected PluginViewModelBase(TPluginData pluginData)
        {
            this.pluginData = pluginData;
        }
    }
}
