/*
 * Converts a CordovaPlugin into CordovaPluginData, and the EditorBrowsable attribute hides the
 * class from editor completion.
 */
using System;
using System.Linq;
using Telerik.BlackDragon.Common.CordovaPlugins;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

#region Entension methods
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
public static class CordovaPluginExtensions
{
    /// <summary>
    /// The three collections are copied into arrays, and Platforms keeps only each entry's platform
    /// value, dropping its file lists. A null collection makes ToArray or Select throw
    /// ArgumentNullException.
    /// </summary>
    public static CordovaPluginData ToData(this CordovaPlugin cordovaPlugin)
    {
        return new CordovaPluginData
        {
            Assets = cordovaPlugin.Assets.ToArray(),
            Description = cordovaPlugin.Description,
            Url = cordovaPlugin.Url,
            Identifier = cordovaPlugin.Identifier,
            Name = cordovaPlugin.Name,
            Version = cordovaPlugin.Version,
            Platforms = cordovaPlugin.Platforms.Select(p => p.Platform).ToArray(),
            Variables = cordovaPlugin.Variables.ToArray(),
        };
    }
}

#endregion
