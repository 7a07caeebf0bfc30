/*
 * Every string property asks one shared ResourceManager for its key under Culture. Setting Culture
 * therefore changes the language of all later reads. Leaving Culture null falls back to the
 * current UI culture. Nothing is cached here, so each read looks the text up again.
 */
namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The texts of Resources.resx, looked up for the current UI culture.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The base name must match the full name of the embedded resource. If it does not, each
        /// getter throws MissingManifestResourceException on first use.
        /// </summary>
        private static readonly ResourceManager resourceManager = new ResourceManager("Telerik.BlackDragon.Client.Mobile.WindowsPhone.Properties.Resources", typeof(Resources).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string DeveloperLockedErrorCaption => resourceManager.GetString("DeveloperLockedErrorCaption", Culture);

        public static string DeveloperLockedErrorMessage => resourceManager.GetString("DeveloperLockedErrorMessage", Culture);

        public static string DeveloperPinLockedErrorCaption => resourceManager.GetString("DeveloperPinLockedErrorCaption", Culture);

        public static string DeveloperPinLockedErrorMessage => resourceManager.GetString("DeveloperPinLockedErrorMessage", Culture);

        public static string WP81PublishTamWarningMessage => resourceManager.GetString("WP81PublishTamWarningMessage", Culture);

        public static string WP81PublishWarningMessage => resourceManager.GetString("WP81PublishWarningMessage", Culture);
    }
}
