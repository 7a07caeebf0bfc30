using System.ComponentModel.DataAnnotations;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Options for visibility and style of iPhone status bar on iOS 7 and before.
    /// </summary>
    public enum iOSStatusBarStyle
    {
        /// <summary>
        /// Default.
        /// </summary>
        [Display(Name = "Default")]
        Default,

        /// <summary>
        /// Black translucent.
        /// </summary>
        [Display(Name = "Black Translucent")]
        BlackTranslucent,

        /// <summary>
        /// Black opaque.
        /// </summary>
        [Display(Name = "Black Opaque")]
        BlackOpaque,

        /// <summary>
        /// Hidden.
        /// </summary>
        [Display(Name = "Hidden (iOS 6.1 and Earlier)")]
        Hidden
    }
}
