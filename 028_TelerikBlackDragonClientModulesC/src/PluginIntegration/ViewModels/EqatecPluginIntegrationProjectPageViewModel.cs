/*
 * Declares the analytics "Create or Choose Analytics Project" wizard page and its two page items,
 * one that creates a new analytics project and one that selects an existing one. The page gathers
 * both items through a MEF ImportMany on the "EqatecPluginIntegrationPageItem" contract, and their
 * Before/After metadata puts creation ahead of selection. The page and each item import
 * AnalyticsService as their application source and the analytics plugin integration service by its
 * plugin id, so all three work against the same application type and the same integration service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    /// <summary>
    /// HintsTitle and Description supply the page's heading text and its explanation of what
    /// analytics gathers.
    /// </summary>
    [PageItemViewModelExport(typeof(EqatecPluginIntegrationProjectPageViewModel), "PluginIntegrationPageViewModel", Name = "Create or Choose Analytics Project", Description = "With Telerik Analytics, you can gather detailed metrics for your app in real time as your users use it. You can track the most popular features and how much time users spend on them. You can capture crashes and exceptions, gather demographic data and use the obtained statistics to optimize and improve your app.", DocumentationPath = "Analytics", ImageName = "analytics", HintsTitle = "Enable Analytics for Your App")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EqatecPluginIntegrationProjectPageViewModel : PluginIntegrationProjectPageViewModelBase
    {
        /// <summary>
        /// Collects every export on this contract, which here are the two item view models below;
        /// AllowRecomposition lets the set change after the first composition.
        /// </summary>
        [ImportMany("EqatecPluginIntegrationPageItem", typeof(IPluginIntegrationPageItemViewModel), AllowRecomposition = true)]
        protected override ICollection<Lazy<IPluginIntegrationPageItemViewModel, IPageItemViewModelMetadata>> ViewModels
        {
            get
            {
                // Returns the base class's items collection, the one MEF fills through this
                // property.
                return this.items;
            }
        }

        /// <summary>
        /// The concrete AnalyticsService is imported as the application-type service that lists and
        /// classifies the projects.
        /// </summary>
        [Import(typeof(AnalyticsService))]
        protected override ITapApplicationTypeService ApplicationsService { get; set; }

        [Import("com.telerik.plugin.telerikanalytics", typeof(IPluginIntegrationService))]
        protected override IPluginIntegrationService PluginIntegrationService { get; set; }
    }
}

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    using Telerik.BlackDragon.Client.Modules.Cordova.Services;

    /// <summary>
    /// Before names the selection part's id, so creation is listed first.
    /// </summary>
    [PageItemViewModelExport("EqatecPluginIntegrationPageItem", typeof(IPluginIntegrationPageItemViewModel), "PluginIntegrationProjectCreationPagePart", Name = "Create New Analytics Project", Before = "PluginIntegrationProjectSelectionPagePart", HintsTitle = "Create New Analytics Project")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class EqatecPluginIntegrationProjectCreationViewModel : PluginIntegrationProjectCreationViewModel
    {
        public override IEnumerable<string> Hints
        {
            get
            {
                // Hint texts come from the shared hints provider, not from this class.
                return PluginIntegrationProjectPageItemsHintsProvider.EqatecProjectCreationHints;
            }
        }

        [Import(typeof(AnalyticsService))]
        protected override ITapApplicationTypeService ApplicationsService { get; set; }

        [Import("com.telerik.plugin.telerikanalytics", typeof(IPluginIntegrationService))]
        protected override IPluginIntegrationService PluginIntegrationService { get; set; }
    }
}

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    /// <summary>
    /// After mirrors the creation item's Before, so both agree on the order.
    /// </summary>
    [PageItemViewModelExport("EqatecPluginIntegrationPageItem", typeof(IPluginIntegrationPageItemViewModel), "PluginIntegrationProjectSelectionPagePart", Name = "Use Existing Analytics Project", After = "PluginIntegrationProjectCreationPagePart", HintsTitle = "Use Existing Analytics Project")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class EqatecPluginIntegrationProjectSelectionViewModel : PluginIntegrationProjectSelectionViewModel
    {
        public override IEnumerable<string> Hints
        {
            get
            {
                return PluginIntegrationProjectPageItemsHintsProvider.EqatecProjectSelectionHints;
            }
        }

        [Import(typeof(AnalyticsService))]
        protected override ITapApplicationTypeService ApplicationsService { get; set; }

        [Import("com.telerik.plugin.telerikanalytics", typeof(IPluginIntegrationService))]
        protected override IPluginIntegrationService PluginIntegrationService { get; set; }
    }
}
