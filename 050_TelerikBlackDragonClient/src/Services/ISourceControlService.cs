/*
 * Checks out a whole batch of file paths in one call.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Services
{
    public interface ISourceControlService
    {
        void BulkCheckoutSafe(IEnumerable<string> filesToCheckout);
    }
}
