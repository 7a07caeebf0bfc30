/*
 * Routes errors raised by the imported error providers to all imported error handlers. Each
 * provider's ErrorOccured event lands in OnErrorOccurred, which asks the optional filter, marks
 * the event handled and dispatches by the exception's run-time type. Aggregates are flattened and
 * each inner exception is handled. Type-load failures are reported and then each loader exception
 * is handled. Any other exception goes straight to the handlers.
 */
namespace Telerik.BlackDragon.Client.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reflection;

    using Telerik.BlackDragon.Client.ErrorHanding;
    using Telerik.BlackDragon.Client.Services;

    public class ErrorHandlingController : IController, IPartImportsSatisfiedNotification
    {
        [ImportMany(AllowRecomposition = true)]
        public IEnumerable<IErrorHandler> ErrorHandlers { get; set; }

        [Import(AllowDefault = true)]
        public IErrorFilter ErrorFilter { get; set; }

        [ImportMany]
        public IEnumerable<IErrorProvider> ErrorProviders { get; set; }

        /// <summary>
        /// ErrorHandlers allows recomposition, so this method can run more than once. Removing the
        /// handler before adding it keeps each provider at one subscription, so an error is not
        /// reported twice.
        /// </summary>
        public void OnImportsSatisfied()
        {
            var providers = this.ErrorProviders.ToList();

            providers.ForEach(provider => { provider.ErrorOccured -= this.OnErrorOccurred; });
            providers.ForEach(provider => { provider.ErrorOccured += this.OnErrorOccurred; });
        }

        private void OnErrorOccurred(object sender, ErrorEventArgs e)
        {
            if (this.ShouldHandle(e.Exception))
            {
                e.Handled = true;
                this.HandleException(e.Exception, e.IsCritical);
            }
        }

        private void HandleException(Exception exception, bool isCritical)
        {
            // The dynamic cast picks the HandleExceptionCore overload at run time. A
            // ReflectionTypeLoadException held as Exception still reaches its own overload.
            this.HandleExceptionCore((dynamic)exception, isCritical);
        }

        private bool ShouldHandle(Exception exception)
        {
            // AllowDefault leaves the filter null when none is exported, and then every exception
            // is handled.
            return this.ErrorFilter == null || this.ErrorFilter.ShouldHandleException(exception);
        }

        public void HandleExceptionCore(AggregateException exception, bool isCritical)
        {
            // Flatten lifts nested aggregates. An aggregate holding another aggregate of A and B,
            // plus C, yields A, B and C, each handled once, and the aggregate itself is not passed
            // to the handlers.
            var flattenException = exception.Flatten();
            foreach (dynamic innerException in flattenException.InnerExceptions)
            {
                this.HandleExceptionCore(innerException, isCritical);
            }
        }

        public void HandleExceptionCore(ReflectionTypeLoadException exception, bool isCritical)
        {
            // The outer exception is reported first, then each loader exception in turn.
            NotifyErrorHandlers(exception, isCritical);
            foreach (dynamic loaderException in exception.LoaderExceptions)
            {
                this.HandleExceptionCore(loaderException, isCritical);
            }
        }

        public void HandleExceptionCore(Exception exception, bool isCritical)
        {
            this.NotifyErrorHandlers(exception, isCritical);
        }

        public void NotifyErrorHandlers(Exception exception, bool isCritical)
        {
            foreach (var errorHandler in this.ErrorHandlers)
            {
                try
                {
                    errorHandler.HandleException(exception, isCritical);
                }
                catch (Exception)
                {
                    // A handler that throws is skipped, so the remaining handlers still see the
                    // exception.
                    continue;
                }
            }
        }
    }
}
