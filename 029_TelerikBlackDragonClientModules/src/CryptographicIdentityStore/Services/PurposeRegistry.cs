/*
 * Collects every exported ICryptographicIdentityPurpose through MEF and republishes them as an
 * observable sequence. One collection backs both ImportedPurposes, which MEF fills and may
 * recompose, and Purposes, which consumers watch. After each import pass, the collection is
 * notified on the imported synchronization context.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;

using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Collections;

namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.Services
{
    [Export]
    public class PurposeRegistry : IPartImportsSatisfiedNotification
    {
        private readonly RecomposableCollection<ICryptographicIdentityPurpose> importedPurposes;

        public PurposeRegistry()
        {
            this.importedPurposes = new RecomposableCollection<ICryptographicIdentityPurpose>();
        }

        [ImportMany(AllowRecomposition = true)]
        public IList<ICryptographicIdentityPurpose> ImportedPurposes
        {
            get { return this.importedPurposes; }
        }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }
       
        public IObservableEnumerable<ICryptographicIdentityPurpose> Purposes
        {
            get
            {
                return this.importedPurposes;
            }
        }

        void IPartImportsSatisfiedNotification.OnImportsSatisfied()
        {
            // The notification runs through the imported context, so observers hear of changes on
            // its thread; SynchronizationContext must already be imported when this runs.
            this.SynchronizationContext.Send(() => this.importedPurposes.OnImportsSatisfied());
        }
    }
}
