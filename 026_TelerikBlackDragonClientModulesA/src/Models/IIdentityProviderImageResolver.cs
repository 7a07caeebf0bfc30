/*
 * Maps a provider name to the URL string of its image.
 */
namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Models
{
    public interface IIdentityProviderImageResolver
    {
        string GetImageUrl(string providerName);
    }
}
