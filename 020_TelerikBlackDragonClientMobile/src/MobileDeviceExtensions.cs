namespace Telerik.BlackDragon.Client.Mobile
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Holds extension methods on <see cref="IMobileDevice"/>.
    /// </summary>
    public static class MobileDeviceExtensions
    {
        /// <summary>
        /// Gets a value indicating whether there is an application with the provided identifier installed on the device.
        /// </summary>
        /// <param name="mobileDevice">The mobile device.</param>
        /// <param name="applicationIdentifier">The application identifier.</param>
        /// <returns>A value indicating whether there is an application with the provided identifier installed on the device.</returns>
        public static async Task<bool> ContainsApplication(this IMobileDevice mobileDevice, string applicationIdentifier)
        {
            // The device query is moved onto the default scheduler before the identifiers are
            // checked.
            IEnumerable<string> applicationIdentifiers = await mobileDevice.GetInstalledApplicationIdentifiersAsync().OnDefaultScheduler();
            // The match is exact and depends on the sequence's own Contains, so identifiers
            // differing in case do not match.
            return applicationIdentifiers.Contains(applicationIdentifier);
        }
    }
}
