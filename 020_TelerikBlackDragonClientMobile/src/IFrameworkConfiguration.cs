/*
 * Local paths and remote URIs for framework resources and for a JSON file, given in matching local
 * and remote pairs.
 */
using System;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IFrameworkConfiguration
    {
        string LocalResourcesPath { get; }

        string JsonLocalPath { get; }

        Uri ResourcesRemoteUri { get; }

        Uri JsonRemoteUri { get; }
    }
}
