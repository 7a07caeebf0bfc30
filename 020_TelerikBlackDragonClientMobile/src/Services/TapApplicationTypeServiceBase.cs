/*
 * Loads the applications of the service a subclass names, for the tenant given by the
 * authentication service. It exposes them with loading and loaded events. While a load is running,
 * RefreshApplicationsAsync hands out one shared task. After the load ends, whether it succeeded or
 * failed, the next call starts a new one. The refreshing flag and the stored task are guarded by
 * one lock object.
 */
namespace Telerik.BlackDragon.Client.Mobile.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Common.Data.TapService;

    public abstract class TapApplicationTypeServiceBase : ITapApplicationTypeService
    {
        private readonly object objectLock = new object();

        private Task refreshApplicationsTask;
        /// <summary>
        /// True from the start of a load until it finishes or fails; read and written only under
        /// objectLock.
        /// </summary>
        private bool refreshing;

        protected abstract string ServiceName { get; }

        public event EventHandler ApplicationsLoading;
        public event EventHandler ApplicationsLoaded;

        public IEnumerable<TapApplicationModel> Applications { get; private set; }

        public bool AreApplicationsLoaded { get; private set; }

        [Import]
        public ILogger Logger { get; set; }

        [Import]
        public ITapService TapService { get; set; }

        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        public Task RefreshApplicationsAsync()
        {
            lock (this.objectLock)
            {
                if (this.refreshApplicationsTask == null || !this.refreshing)
                {
                    // The async method runs synchronously up to its first await, so Refresh sets
                    // refreshing while this lock is still held. Monitor locks are re-entrant, so
                    // that nested lock on the same thread does not block. Callers that arrive
                    // later then get this same task.
                    this.refreshApplicationsTask = this.RefreshApplicationsCoreAsync();
                }

                var result = this.refreshApplicationsTask;
                return result;
            }
        }

        protected Task<IEnumerable<TapSolutionData>> GetApplicationsAsync()
        {
            var tenant = this.AuthenticationService.GetTenant();
            return this.TapService.GetServiceApplications(this.ServiceName, tenant.Id);
        }

        private async Task RefreshApplicationsCoreAsync()
        {
            try
            {
                this.Refresh();

                this.RaiseApplicationsLoading();

                // The previous Applications list stays readable while this flag is false; after a
                // failure the flag stays false.
                this.AreApplicationsLoaded = false;
                IEnumerable<TapSolutionData> applications = await this.GetApplicationsAsync();
                this.LoadApplications(applications);
                this.RaiseApplicationsLoaded();
                this.OnRefreshed();
            }
            catch (Exception)
            {
                // Clears the flag so the next call starts a new load; the exception is rethrown
                // into the returned task.
                this.OnRefreshed();
                throw;
            }
        }

        private void Refresh()
        {
            lock (this.objectLock)
            {
                this.refreshing = true;
            }
        }

        private void OnRefreshed()
        {
            lock (this.objectLock)
            {
                this.refreshing = false;
            }
        }

        private void LoadApplications(IEnumerable<TapSolutionData> applications)
        {
            // ToList copies the results once, so later reads do not enumerate the service data
            // again.
            this.Applications = applications.Select(data => new TapApplicationModel(data.Name, data.Id, data.Description)).ToList();
            this.AreApplicationsLoaded = true;
        }

        private void RaiseApplicationsLoading()
        {
            var handler = this.ApplicationsLoading;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void RaiseApplicationsLoaded()
        {
            var handler = this.ApplicationsLoaded;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
