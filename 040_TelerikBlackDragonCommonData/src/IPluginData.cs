/*
 * Mutable description of a plugin: its name, identifier, version, description and link, the device
 * platforms it supports, and a list of variable strings.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System;
    using System.Collections.Generic;
    using Telerik.BlackDragon.Common.Data.MobileService;

    public interface IPluginData
    {
        string Name { get; set; }

        string Identifier { get; set; }

        string Version { get; set; }

        string Description { get; set; }

        string Url { get; set; }

        IEnumerable<DevicePlatform> Platforms { get; set; }

        IEnumerable<string> Variables { get; set; }
    }
}
