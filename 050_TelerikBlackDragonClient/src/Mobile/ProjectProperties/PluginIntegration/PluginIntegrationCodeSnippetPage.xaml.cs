/*
 * Wizard pages that show plugin integration code snippets, one concrete page per plugin wizard.
 * The abstract base fixes the page size and binds to whatever view model the subclass imports.
 * Each subclass picks its view model by the Import contract type and registers under its own
 * wizard's name, using the page name the two share.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.PluginIntegration
{
    public abstract partial class PluginIntegrationCodeSnippetPage : WizardPage, IPartImportsSatisfiedNotification
    {
        public abstract Lazy<PluginIntegrationCodeSnippetPageViewModelBase, IPageItemViewModelMetadata> ViewModel { get; set; }
        public PluginIntegrationCodeSnippetPage()
        {
            this.Width = 800;
            this.Height = 530;

            this.InitializeComponent();
        }

        /// <summary>
        /// Reading Lazy.Value here creates the view model if it does not exist yet, after
        /// composition has set ViewModel.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.DataContext = this.ViewModel.Value;
        }
    }

    [WizardPageExport("AppFeedbackPluginIntegrationPage", "PluginIntegrationCodeSnippetsPage")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AppFeedbackPluginIntegrationCodeSnippetPage : PluginIntegrationCodeSnippetPage
    {
        [Import(typeof(AppFeedbackPluginIntegrationCodeSnippetPageViewModel))]
        public override Lazy<PluginIntegrationCodeSnippetPageViewModelBase, IPageItemViewModelMetadata> ViewModel { get; set; }
    }

    [WizardPageExport("EqatecPluginIntegrationPage", "PluginIntegrationCodeSnippetsPage")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EqatecPluginIntegrationCodeSnippetPage : PluginIntegrationCodeSnippetPage
    {
        [Import(typeof(EqatecPluginIntegrationCodeSnippetPageViewModel))]
        public override Lazy<PluginIntegrationCodeSnippetPageViewModelBase, IPageItemViewModelMetadata> ViewModel { get; set; }
    }
}
