/*
 * Lists the network latency profiles the emulator can simulate; each Display attribute holds a
 * lowercase ShortName key, a label and a min/max delay range.
 */
using System.ComponentModel.DataAnnotations;

namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    public enum AndroidEmulatorNetworkLatency
    {
        [Display(ShortName = "none", Name = "None", Description = "No latency")]
        None,

        [Display(ShortName = "umts", Name = "3G", Description = "UMTS/3G (min 35, max 200)")]
        Umts,

        [Display(ShortName = "edge", Name = "EDGE", Description = "EDGE/GPRS (min 80, max 400)")]
        Edge,

        [Display(ShortName = "gprs", Name = "GPRS", Description = "GPRS (min 150, max 550)")]
        Gprs
    }
}
