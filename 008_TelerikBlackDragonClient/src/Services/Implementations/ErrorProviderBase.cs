/*
 * Base for error sources. Subclasses call RaiseErrorOccured to notify subscribers.
 */
using System;

namespace Telerik.BlackDragon.Client.Services.Implementations {
    public abstract class ErrorProviderBase : IErrorProvider {
        public event EventHandler<ErrorEventArgs> ErrorOccured;

        protected void RaiseErrorOccured(ErrorEventArgs args) {
            // Copying the delegate first keeps an unsubscribe between the null check and the call
            // from causing a null dereference.
            var raiseErrorOccured = ErrorOccured;

            if (raiseErrorOccured != null) {
                raiseErrorOccured(this, args);
            }
        }
    }
}
