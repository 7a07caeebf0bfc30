/*
 * Asks the user for a password asynchronously, either a single entry or with confirmation.
 */
using System.Security;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.Services
{
    public interface IPasswordDialogService
    {
         Task<SecureString> PromptPassword();

        Task<SecureString> ConfirmPassword();
    }
}
