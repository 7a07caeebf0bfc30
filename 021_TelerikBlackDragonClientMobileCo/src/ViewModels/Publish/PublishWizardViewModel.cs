/*
 * Wizard view model for publishing, whose pages are all imported by MEF from exports under the
 * publish page contract and stored in the base class's page collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class PublishWizardViewModel : WizardViewModelBase
    {
        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        /// <summary>
        /// AllowRecomposition lets pages added to the container later appear in the collection, and
        /// the NonShared requirement gives each wizard instance its own page instances.
        /// </summary>
        [ImportMany(WizardPagesExportContracts.PublishPage, typeof(IWizardPage), AllowRecomposition = true, RequiredCreationPolicy = CreationPolicy.NonShared)]
        public ICollection<Lazy<IWizardPage, IWizardPageMetadata>> ImportedPages
        {
            get { return this.PageCollection; }
        }
    }
}
