namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive
{
    /// <summary>
    /// Several constants that are present in the Navigate commands for Everlive.
    /// </summary>
    internal class Constants
    {
        /// <summary>
        /// The icon image URI of the navigate command items.
        /// </summary>
        public const string NavigateImageUri = "Navigate.png";
    }
}
