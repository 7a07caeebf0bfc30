/*
 * Exported as an IErrorHandler implementation. It receives its logger through the importing
 * constructor and sends each handled exception to that logger.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Telerik.BlackDragon.Client.Logging;

namespace Telerik.BlackDragon.Client.ErrorHanding
{
    [Export(typeof(IErrorHandler))]
    internal class ErrorLogger : IErrorHandler
    {
        private readonly ILogger logger;

        [ImportingConstructor]
        public ErrorLogger(ILogger logger)
        {
            this.logger = logger;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Intended.")]
        public void HandleException(Exception exception, bool isCritical)
        {
            // isCritical is not consulted, so critical and non-critical exceptions are logged the
            // same way.
            this.logger.LogException(exception);
        }
    }
}
