/*
 * Exposes application models that RefreshApplicationsAsync reloads. Events mark the start and end
 * of loading, and a flag tells whether the applications are loaded.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    public interface ITapApplicationTypeService
    {
        event EventHandler ApplicationsLoading;

        event EventHandler ApplicationsLoaded;

        bool AreApplicationsLoaded { get; }

        IEnumerable<TapApplicationModel> Applications { get; }

        Task RefreshApplicationsAsync();
    }
}
