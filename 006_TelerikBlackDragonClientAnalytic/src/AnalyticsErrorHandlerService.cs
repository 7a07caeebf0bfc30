using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.ErrorHanding;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Analytics
{
    [Export(typeof(IErrorHandler))]
    public class AnalyticsErrorHandlerService : IErrorHandler
    {        
        [Import]
        public IAnalyticsService AnalyticsService { get; set; }

        [Import(AllowDefault = true)]
        public IAnalyticsContextProvider AnalyticsContextProvider { get; set; }

        /// <summary>
        /// Empty when no context provider is composed, so exception tracking never depends on one
        /// being present.
        /// </summary>
        private string ContextMessage
        {
            get
            {
                if (this.AnalyticsContextProvider != null)
                {
                    return this.AnalyticsContextProvider.ContextMessage;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Sends the exception without waiting for it; a critical error then stops the monitor, so
        /// no more reports go out until the session is closed and a new one is created.
        /// </summary>
        public void HandleException(Exception exception, bool isCritical)
        {
            // Do not wait for exception tracking to finish and disregard exceptions that might be thrown in the sending process.
            // Wrapping the returned task with IgnoreExceptions ensures that the exception will be marked as observed 
            // and the application will not crash.
            this.AnalyticsService.TrackExceptionAsync(exception, this.ContextMessage).IgnoreExceptions();

            if (isCritical)
            {
                this.AnalyticsService.StopTracking();
            }
        }
    }
}
