/*
 * Collects configuration category and page descriptors from providers supplied by MEF composition
 * and keeps them in two lists that callers read back. The constructor hooks both import
 * collections' CollectionChanged events before composition, so each time providers are added the
 * matching handler asks the new providers for their descriptors and appends them. Setting
 * providers are first filtered by InteractionContext against their export metadata, so that import
 * must be set before setting providers arrive. OnImportsSatisfied is forwarded to both import
 * collections once MEF has filled them.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.Modules
{
    [Export(typeof(IConfigurationDescriptorProvider))]
    public class ConfigurationDescriptorProvider : IConfigurationDescriptorProvider, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Filled only by the change handlers; GetCategoryDescriptors returns this list itself, so
        /// callers see descriptors added later.
        /// </summary>
        private readonly List<IConfigurationCategoryDescriptor> configurationCategoryDescriptors;
        private readonly List<IConfigurationPageDescriptor> configurationPageDescriptors;
        private readonly ImportCollection<ICategoryDescriptorsProvider> categoryDescriptorsProviders;
        private readonly ImportCollection<ISettingDescriptorsProvider> settingsDescriptorsProviders;

        [ImportMany(AllowRecomposition = true)]
        public ImportCollection<ICategoryDescriptorsProvider> CategoryDescriptorsProviders
        {
            get { return this.categoryDescriptorsProviders; }
        }

        [ImportMany(AllowRecomposition = true)]
        public ImportCollection<ISettingDescriptorsProvider> SettingDescriptorsProviders
        {
            get { return this.settingsDescriptorsProviders; }
        }

        [Import]
        public IInteractionContext InteractionContext { get; set; }

        public ConfigurationDescriptorProvider()
        {
            this.configurationCategoryDescriptors = new List<IConfigurationCategoryDescriptor>();
            this.configurationPageDescriptors = new List<IConfigurationPageDescriptor>();
            this.categoryDescriptorsProviders = new ImportCollection<ICategoryDescriptorsProvider>();
            // Subscribed here, before MEF fills the collection, so no added provider is missed.
            this.categoryDescriptorsProviders.CollectionChanged += this.OnCategoryDescriptorsProvidersCollectionChanged;
            this.settingsDescriptorsProviders = new ImportCollection<ISettingDescriptorsProvider>();
            this.settingsDescriptorsProviders.CollectionChanged += this.OnSettingsDescriptorsProvidersCollectionChanged;
        }

        public void OnImportsSatisfied()
        {
            this.categoryDescriptorsProviders.OnImportsSatisfied();
            this.settingsDescriptorsProviders.OnImportsSatisfied();
        }

        public IEnumerable<IConfigurationCategoryDescriptor> GetCategoryDescriptors()
        {
            return this.configurationCategoryDescriptors;
        }

        public IEnumerable<IConfigurationPageDescriptor> GetPageDescriptors()
        {
            return this.configurationPageDescriptors;
        }

        private void OnCategoryDescriptorsProvidersCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // Only Add notifications are handled; removed or replaced providers leave their
            // descriptors in the list.
            if (eventArgs.Action == NotifyCollectionChangedAction.Add)
            {
                // Reading each Lazy's Value creates the provider here; AddRange enumerates the
                // query at once, so every descriptor of every new provider is gathered in this
                // call.
                var descriptors = eventArgs.NewItems.Cast<Lazy<ICategoryDescriptorsProvider, IDictionary<string, object>>>().SelectMany((descriptorProvider) => descriptorProvider.Value.GetCategoryDescriptors());
                this.configurationCategoryDescriptors.AddRange(descriptors);
            }
        }

        private void OnSettingsDescriptorsProvidersCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            if (eventArgs.Action == NotifyCollectionChangedAction.Add)
            {
                var descriptors = eventArgs.NewItems.Cast<Lazy<ISettingDescriptorsProvider, IDictionary<string, object>>>()
                    .Where((provider) => this.InteractionContext.IsSupported(provider.Metadata))
                    .SelectMany((descriptorProvider) => descriptorProvider.Value.GetPageDescriptors());
                this.configurationPageDescriptors.AddRange(descriptors);
            }
        }
    }
}
