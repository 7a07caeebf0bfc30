/*
 * Names the project property that holds Windows Phone 8 resolutions and lists the three
 * resolutions it can take, each with a display name and a short-name key.
 */
namespace Telerik.BlackDragon.Common.CordovaPlugins
{
    public static class WP8ProjectConstants
    {
        public const string WP8SupportedResolutionsProperyName = "WP8SupportedResolutions";
    }

    public enum WP8SupportedResolution
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "WVGA", ShortName = "ID_RESOLUTION_WVGA")]
        Wvga,

        [System.ComponentModel.DataAnnotations.Display(Name = "WXGA", ShortName = "ID_RESOLUTION_WXGA")]
        Wxga,

        [System.ComponentModel.DataAnnotations.Display(Name = "720p", ShortName = "ID_RESOLUTION_HD720P")]
        HD720p
    }
}
