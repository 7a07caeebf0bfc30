/*
 * Wraps the cloud code log service for one application id, returning the log as descriptors or
 * clearing it. Both operations catch any exception, send its message to the logger at high
 * priority and then end normally: reading yields an empty sequence and clearing just completes.
 * The cloud code service is resolved from the service provider on first use rather than at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Descriptors;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    internal class CloudCodeLogContext : ICloudCodeLogContext
    {
        private readonly Lazy<IEverliveCloudCodeService> everliveCloudCodeService;
        private readonly IServiceProvider serviceProvider;
        private readonly Guid applicationId;

        public CloudCodeLogContext(IServiceProvider serviceProvider, Guid applicationId)
        {
            this.serviceProvider = serviceProvider;
            this.applicationId = applicationId;
            // The factory runs only when EverliveCloudCodeService is first read, so the service
            // provider is queried once per instance and only if a log operation is actually
            // called.
            this.everliveCloudCodeService = new Lazy<IEverliveCloudCodeService>(() => this.GetService<IEverliveCloudCodeService>());
        }

        private IEverliveCloudCodeService EverliveCloudCodeService
        {
            get { return this.everliveCloudCodeService.Value; }
        }

        public async Task<IEnumerable<CloudCodeLogDescriptor>> GetCloudCodeLog()
        {
            try
            {
                var cloudCodeLog = await this.EverliveCloudCodeService.GetCloudCodeLog(this.applicationId);
                return CloudCodeLogDescriptor.CreateFrom(cloudCodeLog);
            }
            catch (Exception ex)
            {
                this.OutputErrorMessage(ex);
            }
            // Reached only after the service call threw, so callers see an empty sequence instead
            // of an exception.
            return Enumerable.Empty<CloudCodeLogDescriptor>();
        }

        public async Task ClearCloudCodeLog()
        {
            try
            {
                await this.EverliveCloudCodeService.ClearCloudCodeLog(this.applicationId);
            }
            catch (Exception ex)
            {
                this.OutputErrorMessage(ex);
            }
        }

        /// <summary>
        /// The logger is resolved from the service provider on every call rather than cached.
        /// </summary>
        protected void OutputErrorMessage(Exception exception)
        {
            var logger = this.GetService<ILogger>();
            logger.Log(exception.Message, Category.Exception, Priority.High);
        }

        private TService GetService<TService>()
            where TService : class
        {
            return this.serviceProvider.GetService<TService>();
        }
    }
}
