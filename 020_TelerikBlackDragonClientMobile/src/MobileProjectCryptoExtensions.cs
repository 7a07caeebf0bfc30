using System;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.BlackDragon.Common.Settings;

/// <summary>
/// Holds extension methods for working with project-specific cryptographic identities.
/// </summary>
public static class MobileProjectCryptoExtensions
{
    /// <summary>
    /// Retrieves the preferred codesigning identity for the specified project and target device platform.
    /// </summary>
    /// <param name="project">The project.</param>
    /// <param name="targetPlatform">The target platform.</param>
    /// <returns>
    /// The requested <see cref="ICryptographicIdentity" /> or <c>null</c> if no codesigning identity was found.
    /// </returns>
    public static async Task<ICryptographicIdentity> GetCodesigningIdentity(this IIdentityProvider<string> project, DevicePlatform targetPlatform)
    {
        // Without a registered solution settings service there is nowhere to read the choice from,
        // so the lookup quietly yields null instead of throwing.
        if (ServiceLocator.Current.TryGetInstance(out IClientSolutionSettingsService solutionSettingsService))
        {
            ISettings solutionUserSettings = await solutionSettingsService.GetSolutionUserSettingsAsync();
            if (solutionUserSettings.Contains(typeof(CodesigningIdentitySettings)))
            {
                CodesigningIdentitySettings codesigningIdentitySettings = solutionUserSettings.Get<CodesigningIdentitySettings>();
                // An alias is only found when both the project entry and the entry for this
                // platform exist; a project with aliases for other platforms still gets null here.
                if (TryGetCodesigningIdentityAliasForProject(codesigningIdentitySettings, project, targetPlatform, out string identityAlias))
                {
                    ICryptographicIdentityStoreService cryptographicIdentityStoreService = ServiceLocator.Current.GetService<ICryptographicIdentityStoreService>();
                    // Aliases are compared ordinally, so a stored alias that differs only in case
                    // matches no identity, and an alias whose identity has left the store also
                    // gives null.
                    return cryptographicIdentityStoreService.Identities.FirstOrDefault(i => i.Alias.Equals(identityAlias, StringComparison.Ordinal));
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Sets the preferred codesigning identity for the specified project and target device platform.
    /// </summary>
    /// <param name="project">The project.</param>
    /// <param name="targetPlatform">The target platform.</param>
    /// <param name="identity">The identity.</param>
    /// <returns>The async task.</returns>
    public static Task SetCodesigningIdentity(this IIdentityProvider<string> project, DevicePlatform targetPlatform, ICryptographicIdentity identity)
    {
        // The callback's result tells the settings service whether anything changed; setting the
        // alias already stored returns false.
        return ModifyCodesigningIdentitySettings(settings => TrySetCodesigningIdentityAliasForProject(settings, project, targetPlatform, identity.Alias));
    }

    /// <summary>
    /// Clears the preferred codesigning identity for the specified project and target device platform.
    /// </summary>
    /// <param name="project">The project.</param>
    /// <param name="targetPlatform">The target platform.</param>
    /// <returns>The async task.</returns>
    public static Task ClearCodesigningIdentity(this IIdentityProvider<string> project, DevicePlatform targetPlatform)
    {
        return ModifyCodesigningIdentitySettings(settings => TryClearCodesigningIdentity(settings, project, targetPlatform));
    }

    private static bool TryClearCodesigningIdentity(CodesigningIdentitySettings settings, IIdentityProvider<string> project, DevicePlatform targetPlatform)
    {
        // The per-project dictionary stays in place after its last platform is removed, so a
        // cleared project can leave an empty entry behind.
        if (settings.ProjectCodesigningIdentity.TryGetValue(project.Identity, out DevicePlatformIdentityAliasDictionary targetIdentityAliases))
        {
            return targetIdentityAliases.Remove(targetPlatform);
        }

        return false;
    }

    /// <summary>
    /// Unlike the getter, this resolves the settings service with GetService, so it does not fall
    /// back to a no-op when the service is missing.
    /// </summary>
    private static Task ModifyCodesigningIdentitySettings(Predicate<CodesigningIdentitySettings> settingsCallback)
    {
        var solutionSettingsService = ServiceLocator.Current.GetService<IClientSolutionSettingsService>();
        return solutionSettingsService.ModifySolutionUserSettingsAsync(settingsCallback);
    }

    private static bool TryGetCodesigningIdentityAliasForProject(CodesigningIdentitySettings settings, IIdentityProvider<string> project, DevicePlatform targetPlatform, out string identityAlias)
    {
        identityAlias = null;
        DevicePlatformIdentityAliasDictionary targetIdentityAliases = null;
        // The short-circuit keeps the second lookup from running against a null dictionary when
        // the project has no entry.
        return settings.ProjectCodesigningIdentity.TryGetValue(project.Identity, out targetIdentityAliases)
            && targetIdentityAliases.TryGetValue(targetPlatform, out identityAlias);
    }

    private static bool TrySetCodesigningIdentityAliasForProject(CodesigningIdentitySettings settings, IIdentityProvider<string> project, DevicePlatform targetPlatform, string identityAlias)
    {
        // The per-project dictionary is created on first use and stored before the alias is
        // written, so the new entry is part of the modified settings.
        if (!settings.ProjectCodesigningIdentity.TryGetValue(project.Identity, out DevicePlatformIdentityAliasDictionary targetIdentityAliases))
        {
            targetIdentityAliases = new DevicePlatformIdentityAliasDictionary();
            settings.ProjectCodesigningIdentity[project.Identity] = targetIdentityAliases;
        }

        string targetIdentityAlias;
        // Returning false when the alias is unchanged lets the caller skip saving settings that
        // did not change.
        if (!targetIdentityAliases.TryGetValue(targetPlatform, out targetIdentityAlias) || targetIdentityAlias != identityAlias)
        {
            targetIdentityAliases[targetPlatform] = identityAlias;
            return true;
        }

        return false;
    }
}
