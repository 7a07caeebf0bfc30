/*
 * Names the version thresholds the simulator compares against.
 */
namespace Telerik.BlackDragon.Client.Simulator
{
    public static class VersionConstants
    {
        public static readonly System.Version Android44 = new System.Version(4, 4);

        public static readonly System.Version iOS70 = new System.Version(7, 0);

        public static readonly System.Version iOS60 = new System.Version(6, 0);

        public static readonly System.Version WP80 = new System.Version(8, 0);

        /// <summary>
        /// These alias the iOS constants, so they must stay declared after them, because static
        /// initializers run in textual order.
        /// </summary>
        public static readonly System.Version BlackStatusBarVersion = VersionConstants.iOS60;

        public static readonly System.Version TransparentStatusBarVersion = VersionConstants.iOS70;

        public static readonly System.Version Cordova23 = new System.Version(2, 3, 0);

        /// <summary>
        /// Three components matter: Version(2, 2) sorts below Version(2, 2, 0), because a missing
        /// build counts as -1.
        /// </summary>
        public static readonly System.Version Cordova22 = new System.Version(2, 2, 0);
    }
}
