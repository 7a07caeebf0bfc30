/*
 * Wizard pages for choosing the project side of a plugin integration, one per plugin wizard. Each
 * subclass imports its view model by contract type. The base uses that view model as DataContext
 * after composition and refreshes it each time the page is loaded.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.PluginIntegration
{
    public abstract partial class PluginIntegrationProjectPage : WizardPage, IPartImportsSatisfiedNotification
    {
        public abstract Lazy<PluginIntegrationProjectPageViewModelBase, IPageItemViewModelMetadata> ViewModel { get; set; }

        public PluginIntegrationProjectPage()
        {
            this.Width = 800;
            this.Height = 530;

            this.InitializeComponent();

            // Subscribed in the constructor, before imports are set, but the handler reads
            // ViewModel only when the event fires. Refresh runs on every Loaded, not just the
            // first.
            this.Loaded += (s, e) =>
            {
                if (this.ViewModel.Value != null)
                {
                    this.ViewModel.Value.Refresh();
                }
            };
        }

        public void OnImportsSatisfied()
        {
            // Reading Value creates the view model if the Lazy has not done so yet.
            this.DataContext = this.ViewModel.Value;
        }
    }

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [WizardPageExport("EqatecPluginIntegrationPage", "PluginIntegrationProjectWizardPage")]
    public class EqatecPluginIntegrationProjectPage : PluginIntegrationProjectPage
    {
        [Import(typeof(EqatecPluginIntegrationProjectPageViewModel))]
        public override Lazy<PluginIntegrationProjectPageViewModelBase, IPageItemViewModelMetadata> ViewModel { get; set; }
    }

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [WizardPageExport("AppFeedbackPluginIntegrationPage", "PluginIntegrationProjectWizardPage")]
    public class AppFeedbackPluginIntegrationProjectPage : PluginIntegrationProjectPage
    {
        [Import(typeof(AppFeedbackPluginIntegrationProjectPageViewModel))]
        public override Lazy<PluginIntegrationProjectPageViewModelBase, IPageItemViewModelMetadata> ViewModel { get; set; }
    }
}
