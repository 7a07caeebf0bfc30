/*
 * Collects every wizard page exported under the "LivePatchPage" contract into the base wizard's
 * page collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.LivePatch
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class LivePatchWizardViewModel : WizardViewModelBase
    {
        #region Properties

        /// <summary>
        /// Because the property has only a getter, MEF fills the existing PageCollection instead of
        /// assigning a new one. Recomposition lets pages arrive later, and each import gets its own
        /// non-shared page instance.
        /// </summary>
        [ImportMany("LivePatchPage", typeof(IWizardPage), AllowRecomposition = true, RequiredCreationPolicy = CreationPolicy.NonShared)]
        public ICollection<Lazy<IWizardPage, IWizardPageMetadata>> ImportedPages
        {
            get { return this.PageCollection; }
        }

        #endregion
    }
}
