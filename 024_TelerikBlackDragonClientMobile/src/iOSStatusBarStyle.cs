/*
 * Status bar styles offered for iOS apps, each with a display name; Default is fixed at 0 and the
 * others follow as 1, 2 and 3.
 */
using System.ComponentModel.DataAnnotations;

namespace Telerik.BlackDragon.Client.Mobile
{
    public enum iOSStatusBarStyle
    {
        [Display(Name = "Default")]
        Default = 0,
        [Display(Name = "Black Translucent")]
        BlackTranslucent,
        [Display(Name = "Black Opaque")]
        BlackOpaque,
        [Display(Name= "Hidden (iOS 6.1 and Earlier)")]
        Hidden
    }
}
