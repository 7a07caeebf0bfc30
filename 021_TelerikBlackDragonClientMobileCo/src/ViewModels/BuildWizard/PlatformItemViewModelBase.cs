/*
 * Base class for build-wizard platform entries. It gives neutral defaults that subclasses
 * override: no state view model, empty page identifiers, not an Ion page, and an Available status.
 * It also holds two collections that start empty, one for lazily created child entries with their
 * metadata dictionaries and one for warnings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard
{
    public abstract class PlatformItemViewModelBase : ViewModelBase, IPlatformItemViewModel
    {
        /// <summary>
        /// Created in the constructor and never replaced, so subclasses add to it instead of
        /// assigning it.
        /// </summary>
        protected readonly ICollection<Lazy<IPlatformItemViewModel, IDictionary<string, object>>> children;

        public virtual ICollection<Lazy<IPlatformItemViewModel, IDictionary<string, object>>> Children
        {
            get { return this.children; }
        }

        public virtual IPlatformStateViewModel PlatformStateViewModel
        {
            get { return null; }
        }

        public virtual string NextPageIdentifier
        {
            get { return string.Empty; }
        }

        public virtual string AdvancedConfigurationPageIdentifier
        {
            get { return string.Empty; }
        }

        public virtual bool IsIonPage
        {
            get { return false; }
        }

        public ICollection<WarningViewModel> Warnings { get; private set; }

        protected PlatformItemViewModelBase()
        {
            this.children = new List<Lazy<IPlatformItemViewModel, IDictionary<string, object>>>();
            this.Warnings = new List<WarningViewModel>();
        }

        /// <summary>
        /// Reports FeatureStatus.Available unless a subclass overrides it with a real check.
        /// </summary>
        public virtual Task<FeatureStatus> GetStatusAsync()
        {
            return TaskCompletionSource.New(FeatureStatus.Available);
        }
    }
}
