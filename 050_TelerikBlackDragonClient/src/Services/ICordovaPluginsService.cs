/*
 * Returns plugin names for a given version.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Services
{
    public interface ICordovaPluginsService
    {
        IEnumerable<string> GetPlugins(Version version);
    }
}
