namespace Telerik.BlackDragon.Client.Mobile
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Common.IO;
    using IO;

    /// <summary>
    /// Holds extension methods for working with <see cref="IMobileDevicesStorageService"/> interface.
    /// </summary>
    public static class MobileDevicesStorageServiceExtensions
    {
        /// <summary>
        /// Gets all the registered mobile applications.
        /// </summary>
        /// <param name="storageService">The storage service.</param>
        public static IEnumerable<IMobileApplication> GetRegisteredApplications(this IMobileDevicesStorageService storageService)
        {
            // Each registered storage key is an application, so this lists every application
            // across all devices.
            return storageService.RegisteredStorages.Select(registeredStorage => registeredStorage.Key);
        }

        /// <summary>
        /// Gets all the registered mobile applications for a specific device
        /// </summary>
        /// <returns>The applications.</returns>
        public static IEnumerable<IMobileApplication> GetRegisteredApplications(this IMobileDevicesStorageService storageService, IMobileDevice mobileDevice)
        {
            IEnumerable<IMobileApplication> allApplications = storageService.GetRegisteredApplications();
            // Devices are compared by reference equality unless the device type overloads ==.
            return allApplications.Where(mobileApplication => mobileApplication.Device == mobileDevice);
        }

        /// <summary>
        /// Gets all the registered project (non-ion) mobile applications for a specific device
        /// </summary>
        /// <returns>The applications.</returns>
        public static IEnumerable<IMobileApplication> GetRegisteredProjectApplications(this IMobileDevicesStorageService storageService, IMobileDevice mobileDevice)
        {
            IEnumerable<IMobileApplication> allApplications = storageService.GetRegisteredApplications(mobileDevice);
            IEnumerable<IIonApplication> ionApplications = storageService.GetRegisteredIonApplications(mobileDevice);

            // Except removes Ion applications and also collapses duplicates, so each project
            // application appears once.
            return allApplications.Except(ionApplications);
        }

        /// <summary>
        /// Gets all the registered Ion (without the project running) mobile applications for a specific device
        /// </summary>
        /// <returns>The Ion applications.</returns>
        public static IEnumerable<IIonApplication> GetRegisteredIonApplications(this IMobileDevicesStorageService storageService, IMobileDevice mobileDevice)
        {
            IEnumerable<IMobileApplication> allApplications = storageService.GetRegisteredApplications(mobileDevice);
            return allApplications.OfType<IIonApplication>();
        }

        /// <summary>
        /// Gets all the mobile applications which are in sync with a specified directory.
        /// </summary>
        /// <param name="storageService">The storage service.</param>
        /// <param name="rootReference">The directory reference.</param>
        public static IEnumerable<IMobileApplication> GetSynchronizingApplications(this IMobileDevicesStorageService storageService, FileSystemReference rootReference)
        {
            // Root references are matched with ==, which is reference equality unless
            // FileSystemReference overloads it.
            return storageService.RegisteredStorages
                .Where(registeredStorage => registeredStorage.Value.RootReference == rootReference)
                .Select(registeredStorage => registeredStorage.Key);
        }

        /// <summary>
        /// Synchronizes the provided files to the devices without checking if the contents have really changed.
        /// </summary>
        /// <param name="storageService">The storage service.</param>
        /// <param name="fileReferences">The file references.</param>
        /// <returns>Async task.</returns>
        public static Task SynchronizeFilesAsync(this IMobileDevicesStorageService storageService, IEnumerable<FileSystemReference> fileReferences)
        {
            IEnumerable<IMobileApplication> registeredApplications = storageService.GetRegisteredApplications();
            // The false argument is what skips the content check for every application.
            IEnumerable<Task> synchonizationTasks = registeredApplications.Select(mobileApplication => storageService.SynchronizeFilesAsync(mobileApplication, fileReferences, false));

            // All applications sync in parallel; the returned task completes after every one
            // finishes and faults if any fails.
            return Task.WhenAll(synchonizationTasks);
        }
    }
}
