/*
 * Maps a project's Identity to a provision Guid kept in the settings' ProjectProvision dictionary.
 * The setter overwrites any earlier entry for that identity, and the getter returns false when
 * none exists.
 */
using System;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Settings;

public static class MobileProjectProvisionSettingsExtensions
{
    public static bool TryGetProvisionNameForProject(this MobileProjectProvisionSettings settings, IWelmelinProject project, out Guid provisionIdentifier)
    {
        return settings.ProjectProvision.TryGetValue(project.Identity, out provisionIdentifier);
    }

    public static void SetProvisionNameForProject(this MobileProjectProvisionSettings settings, IWelmelinProject project, Guid provisionIdentifier)
    {
        // Indexer assignment adds or replaces the entry, so setting a project twice keeps only the
        // latest Guid.
        settings.ProjectProvision[project.Identity] = provisionIdentifier;
    }
}
