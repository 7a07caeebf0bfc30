/*
 * Wizard dialog whose pages are the non-shared parts exported under "NativeEmulatorsWizardPage".
 * Hiding ImportedPages attaches that contract while the pages land in the base PageCollection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.NativeEmulatorsWizard
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class NativeEmulatorsDialogViewModel : WizardViewModelBase
    {
        [ImportMany("NativeEmulatorsWizardPage", AllowRecomposition = true, RequiredCreationPolicy = CreationPolicy.NonShared)]
        public new ICollection<Lazy<IWizardPage, IWizardPageMetadata>> ImportedPages
        {
            get { return base.PageCollection; }
        }
    }
}
