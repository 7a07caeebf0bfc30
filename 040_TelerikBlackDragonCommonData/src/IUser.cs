namespace Telerik.BlackDragon.Common.Data
{
    using System.Security.Principal;

    /// <summary>
    /// User identity extending IIdentity with email, identifiers, EULA agreement, tenant and a
    /// validation check.
    /// </summary>
    public interface IUser : IIdentity
    {
        string Email { get; }

        string UniqueIdentifier { get; }

        string UserName { get; }

        bool HasAgreedToEula { get; }

        Tenant Tenant { get; }

        bool Validate();
    }
}
