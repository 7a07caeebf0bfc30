/*
 * Interface for a build wizard item view model tied to one platform, exposing its state, child
 * items, page navigation targets, warnings and an asynchronously fetched feature status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard
{
    public interface IPlatformItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Children are lazy exports with dictionary metadata, so a child view model is only
        /// created when its Value is first read.
        /// </summary>
        ICollection<Lazy<IPlatformItemViewModel, IDictionary<string, object>>> Children { get; }

        IPlatformStateViewModel PlatformStateViewModel { get; }

        string NextPageIdentifier { get; }

        string AdvancedConfigurationPageIdentifier { get; }

        Task<Telerik.BlackDragon.Common.Data.FeatureStatus> GetStatusAsync();

        bool IsIonPage { get; }

        ICollection<WarningViewModel> Warnings { get; }
    }
}
