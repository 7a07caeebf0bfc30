namespace Telerik.BlackDragon.Client.Services
{
    public static class SourceControlServiceExtensions
    {
        /// <summary>
        /// Checks out the given files, as one bulk request.
        /// </summary>
        public static void BulkCheckoutSafe(this ISourceControlService sourceControlService, params string[] filesToCheckout)
        {
            sourceControlService.BulkCheckoutSafe(filesToCheckout);
        }
    }
}
