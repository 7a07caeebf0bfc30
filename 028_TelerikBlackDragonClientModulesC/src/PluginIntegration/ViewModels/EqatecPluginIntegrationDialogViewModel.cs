/*
 * Exports a non-shared wizard view model under an identifier and fills its pages from every wizard
 * page exported under the "EqatecPluginIntegrationPage" contract. The imported collection is the
 * base class's page collection itself, so imports land there directly.
 */
namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Composition;
    using Telerik.BlackDragon.Client.UI.Wizard;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [IdentifiableExport(Identifier = "Telerik Analytics Plugin Integration")]
    public class EqatecPluginIntegrationDialogViewModel : WizardViewModelBase
    {
        [ImportMany("EqatecPluginIntegrationPage", AllowRecomposition = true, RequiredCreationPolicy = CreationPolicy.NonShared)]
        public ICollection<System.Lazy<IWizardPage, IWizardPageMetadata>> ImportedPages
        {
            get { return base.PageCollection; }
        }
    }

}
