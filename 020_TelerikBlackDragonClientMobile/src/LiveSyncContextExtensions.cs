namespace Telerik.BlackDragon.Client.Mobile
{
    using System.Collections.Generic;
    using Common;
    using Common.Data.MobileService;
    using Common.IO;

    /// <summary>
    /// Holds extension methods for working with <see cref="ILiveSyncContext"/> interface.
    /// </summary>
    public static class LiveSyncContextExtensions
    {
        /// <summary>
        /// Gets the application identifier.
        /// </summary>
        /// <param name="liveSyncContext">The live sync context.</param>
        /// <param name="devicePlatform">The device platform.</param>
        /// <param name="configuration">The project configuration.</param>
        /// <returns>The application id.</returns>
        public static string GetApplicationIdentifier(this ILiveSyncContext liveSyncContext, DevicePlatform devicePlatform, string configuration = null)
        {
            return liveSyncContext.ProjectMetadata.GetApplicationIdentifier(devicePlatform, configuration);
        }

        /// <summary>
        /// Gets all possible application identifiers.
        /// </summary>
        /// <param name="liveSyncContext">The live sync context.</param>
        /// <param name="devicePlatform">The device platform.</param>
        /// <returns>The application ids.</returns>
        public static IEnumerable<string> GetApplicationIdentifiers(this ILiveSyncContext liveSyncContext, DevicePlatform devicePlatform)
        {
            return liveSyncContext.ProjectMetadata.GetApplicationIdentifiers(devicePlatform);
        }

        /// <summary>
        /// Determines whether the specified <see cref="FileSystemReference"/> should be managed by live-sync.
        /// </summary>
        /// <param name="liveSyncContext">The live sync context.</param>
        /// <param name="reference">The reference.</param>
        /// <returns>A value indicating whether the specified reference should be process by live-sync.</returns>
        public static bool ShouldLiveSync(this ILiveSyncContext liveSyncContext, FileSystemReference reference)
        {
            // Virtual references and anything outside the root are never synced; a null filter
            // lets every remaining file through.
            return !reference.IsVirtual
                && liveSyncContext.RootReference.IsAncestorOf(reference)
                && (liveSyncContext.FileFilter == null || liveSyncContext.FileFilter(reference));
        }
    }
}
