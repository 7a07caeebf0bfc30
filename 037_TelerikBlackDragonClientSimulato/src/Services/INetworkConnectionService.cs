/*
 * Defines the simulated network connection types and a service that holds the current type and
 * raises NetworkConnectionTypeChanged.
 */
using System;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    public enum NetworkConnectionType
    {
        /// <summary>
        /// Each member's Display ShortName gives its lowercase string form, such as "wifi" for WiFi
        /// and "none" for None, while the underlying values run from Unknown at 0 to None at 6.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(ShortName = "unknown")]
        Unknown,
        [System.ComponentModel.DataAnnotations.Display(ShortName = "ethernet")]
        Ethernet,
        [System.ComponentModel.DataAnnotations.Display(ShortName = "wifi")]
        WiFi,
        [System.ComponentModel.DataAnnotations.Display(ShortName = "2g")]
        Cell2G,
        [System.ComponentModel.DataAnnotations.Display(ShortName = "3g")]
        Cell3G,
        [System.ComponentModel.DataAnnotations.Display(ShortName = "4g")]
        Cell4G,
        [System.ComponentModel.DataAnnotations.Display(ShortName = "none")]
        None,
    }

    public interface INetworkConnectionService
    {
        event EventHandler NetworkConnectionTypeChanged;
        NetworkConnectionType CurrentNetworkConnectionType { get; set; }

    }
}
