/*
 * Acts as the AppFeedback integration wizard, whose pages are the parts exported under the
 * AppFeedbackPluginIntegrationPage contract.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Modules.Cordova.PluginIntegration.ViewModels
{
    [IdentifiableExport(Identifier = "Telerik AppFeedback Plugin Integration")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AppFeedbackPluginIntegrationDialogViewModel : WizardViewModelBase
    {
        /// <summary>
        /// With only a getter, MEF fills the collection returned here, so imported pages go
        /// straight into the wizard's PageCollection; NonShared gives each wizard its own page
        /// instances.
        /// </summary>
        [ImportMany("AppFeedbackPluginIntegrationPage", AllowRecomposition = true, RequiredCreationPolicy = CreationPolicy.NonShared)]
        public ICollection<Lazy<IWizardPage, IWizardPageMetadata>> ImportedPages
        {
            get { return this.PageCollection; }
        }
    }
}
