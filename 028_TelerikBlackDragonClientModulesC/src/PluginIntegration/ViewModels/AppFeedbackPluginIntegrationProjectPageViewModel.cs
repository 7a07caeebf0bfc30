/*
 * Defines the wizard page view model for the AppFeedback plugin. MEF exports it under the page
 * contract with its title, hint and image metadata, and creates a new instance for each import. It
 * gives the base page an AppFeedbackService for the application list, the feedback plugin
 * integration service, and the page items exported under the AppFeedbackPluginIntegrationPageItem
 * contract.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Client.Mobile;
    using Telerik.BlackDragon.Client.Mobile.Services;

    [PageItemViewModelExport(
        typeof(AppFeedbackPluginIntegrationProjectPageViewModel),
        "PluginIntegrationPageViewModel", 
        Name = "Create or Choose AppFeedback Project",
        HintsTitle = "Enable AppFeedback for Your App",
        Description = "With Telerik AppFeedback, you can gather and address actionable feedback, including bug reports and feature requests, for your app in real time as your users use it. Your users can send you screenshots, detailed text feedback, and device information. You can use their feedback to improve your app.", 
        DocumentationPath = "/using-appbuilder-plugin",
        ImageName = "appfb")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AppFeedbackPluginIntegrationProjectPageViewModel : PluginIntegrationProjectPageViewModelBase
    {
        [Import(typeof(AppFeedbackService))]
        protected override ITapApplicationTypeService ApplicationsService { get; set; } 

        [Import("com.telerik.feedback", typeof(IPluginIntegrationService))]
        protected override IPluginIntegrationService PluginIntegrationService { get; set; }

        /// <summary>
        /// The property has no setter, so MEF fills the base class's items collection in place.
        /// AllowRecomposition lets item exports that appear later be added to it, and the base
        /// reads this property in OnImportsSatisfied to build Items.
        /// </summary>
        [ImportMany("AppFeedbackPluginIntegrationPageItem", typeof(IPluginIntegrationPageItemViewModel), AllowRecomposition = true)]
        protected override ICollection<Lazy<IPluginIntegrationPageItemViewModel, IPageItemViewModelMetadata>> ViewModels
        {
            get
            {
                return this.items;
            }
        }
    }
}
