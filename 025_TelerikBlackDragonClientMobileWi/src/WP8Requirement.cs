using System.ComponentModel.DataAnnotations;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
    /// <summary>
    /// Hardware an app requires; a phone without it is not offered the app. Each member's
    /// Display ShortName is the requirement identifier written into the app manifest.
    /// </summary>
    public enum WP8Requirement
    {
        [Display(Name = "Front Camera", ShortName = "ID_REQ_FRONTCAMERA", Description = "The app requires a front-facing camera.")]
        FrontCamera,

        [Display(Name = "Gyroscope", ShortName = "ID_REQ_GYROSCOPE", Description = "The app requires a gyroscope.")]
        Gyroscope,

        [Display(Name = "Magnetometer", ShortName = "ID_REQ_MAGNETOMETER", Description = "The app requires a magnetometer (compass).")]
        Magnetometer,

        [Display(Name = "Memory 300", ShortName = "ID_REQ_MEMORY_300", Description = "The app needs more memory than the lowest-memory phones offer, so it is not offered on them.")]
        Memory300,

        [Display(Name = "NFC", ShortName = "ID_REQ_NFC", Description = "The app requires near field communication (NFC).")]
        Nfc,

        [Display(Name = "Rear Camera", ShortName = "ID_REQ_REARCAMERA", Description = "The app requires a rear (primary) camera.")]
        RearCamera,
    }
}
