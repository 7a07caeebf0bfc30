/*
 * Records which mobile provision each project uses by keeping a map from project identity to
 * provision Guid in the solution's per-user settings. Reading looks the Guid up and resolves it
 * against the provision store. Setting and clearing both pass a callback through one shared helper
 * to the settings service, and each callback returns whether it changed the map.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Telerik.BlackDragon.Client.Mobile.iOS;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.BlackDragon.Common.Settings;
using Telerik.BlackDragon.Client.Project;

public static class MobileProjectProvisionsExtensions
{
    /// <summary>
    /// Returns null if the settings service isn't registered, no provision settings exist, the
    /// project has no entry, or its stored Guid matches no provision in the store.
    /// </summary>
    public static async Task<Provision> GetMobileProvision(this IIdentityProvider<string> project)
    {
        if (ServiceLocator.Current.TryGetInstance(out IClientSolutionSettingsService settingsService))
        {
            ISettings settings = await settingsService.GetSolutionUserSettingsAsync();
            if (settings.Contains(typeof(MobileProjectProvisionSettings)))
            {
                MobileProjectProvisionSettings moileSettings = settings.Get<MobileProjectProvisionSettings>();
                if (moileSettings.ProjectProvision.TryGetValue(project.Identity, out Guid provisionIdentifier))
                {
                    IMobileProvisionStoreService provisionStore = ServiceLocator.Current.GetService<IMobileProvisionStoreService>();
                    // A stored Guid whose provision is no longer in the store yields null rather
                    // than an error.
                    return provisionStore.Provisions.FirstOrDefault(p => p.Identifier == provisionIdentifier);
                }
            }
        }

        return null;
    }

    public static Task SetMobileProvision(this IIdentityProvider<string> project, Provision provision)
    {
        return ModifyProvisionSettings(settings => TrySetMobileProvision(settings, project, provision));
    }

    private static bool TrySetMobileProvision(MobileProjectProvisionSettings settings, IIdentityProvider<string> project, Provision provision)
    {
        // Writes only when the project has no entry or maps to a different Guid, so setting the
        // same provision again returns false.
        if (!settings.ProjectProvision.TryGetValue(project.Identity, out Guid provisionIdentifier) || provision.Identifier != provisionIdentifier)
        {
            settings.ProjectProvision[project.Identity] = provision.Identifier;
            return true;
        }

        return false;
    }

    public static Task ClearMobileProvision(this IIdentityProvider<string> project)
    {
        return ModifyProvisionSettings(settings => TryClearMobileProvision(settings, project));
    }

    private static bool TryClearMobileProvision(MobileProjectProvisionSettings settings, IIdentityProvider<string> project)
    {
        // Returns false when the project had no entry to remove.
        return settings.ProjectProvision.Remove(project.Identity);
    }

    private static Task ModifyProvisionSettings(Predicate<MobileProjectProvisionSettings> settingsCallback)
    {
        IClientSolutionSettingsService settingsService = ServiceLocator.Current.GetService<IClientSolutionSettingsService>();
        // The callback receives the provision settings, and its bool result tells the service
        // whether the map changed.
        return settingsService.ModifySolutionUserSettingsAsync(settingsCallback);
    }
}
