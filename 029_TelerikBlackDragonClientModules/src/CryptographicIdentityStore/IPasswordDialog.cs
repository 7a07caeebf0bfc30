/*
 * A dialog that, once closed, exposes the entered password as a SecureString.
 */
namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore
{
    using System.Security;

    public interface IPasswordDialog : IDialog
    {
        SecureString SecurePassword { get; }
    }
}
