/*
 * Lists the network speed profiles the emulator can simulate, each with a lowercase ShortName key,
 * a label and its upload and download figures in the Description.
 */
using System.ComponentModel.DataAnnotations;

namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    public enum AndroidEmulatorNetworkSpeed
    {
        [Display(ShortName = "full", Name = "Full", Description = "No network speed limit (Upload: 0.0, download: 0.0)")]
        Full,

        [Display(ShortName = "hsdpa", Name = "HSDPA", Description = "Upload: 348.0, download: 14400.0")]
        Hsdpa,

        [Display(ShortName = "umts", Name = "3G", Description = "Upload: 128.0, download: 1920.0")]
        Umts,

        [Display(ShortName = "edge", Name = "EDGE", Description = "(Upload: 118.4, download: 236.8)")]
        Edge,

        [Display(ShortName = "gprs", Name = "GPRS", Description = "(Upload: 40.0, download: 80.0)")]
        Gprs,

        [Display(ShortName = "hscsd", Name = "HSCSD", Description = "(Upload: 14.4, download: 43.2)")]
        Hscsd,

        [Display(ShortName = "gsm", Name = "GSM", Description = "(Upload: 14.4, download: 14.4)")]
        Gsm
    }
}
