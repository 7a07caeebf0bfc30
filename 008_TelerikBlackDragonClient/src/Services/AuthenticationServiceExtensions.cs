namespace Telerik.BlackDragon.Client.Services
{
    using System;
    using System.Reactive.Linq;
    using System.Threading.Tasks;

    using Telerik.BlackDragon.Common.Data;

    /// <summary>
    /// Additional methods for the <see cref="IAuthenticationService"/> interface.
    /// </summary>
    public static class AuthenticationServiceExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Authenticates the current user with the Windows credentials otherwise prompting for manual sign in.
        /// </summary>
        /// <returns> Async task representing the method. </returns>
        public static async Task Authenticate(this IAuthenticationService authenticationService)
        {
            // Shorthand for the overload with true; any fault of that task surfaces when the
            // returned task is awaited.
            await authenticationService.Authenticate(true);
        }

        /// <summary>
        /// Indicates whether the current user is successfully authenticated.
        /// </summary>
        /// <returns> Indication whether the current user is successfully authenticated. </returns>
        public static bool IsUserAuthenticated(this IAuthenticationService authenticationService)
        {
            // A missing user counts as not authenticated instead of throwing, unlike GetUser.
            return authenticationService.User != null && authenticationService.User.IsAuthenticated;
        }

        /// <summary>
        /// Gets the currently logged user.
        /// </summary>
        /// <returns> Currently logged user. </returns>
        public static IUser GetUser(this IAuthenticationService service)
        {
            var user = service.User;
            // Throws so callers never receive null; use IsUserAuthenticated to test without an
            // exception.
            if (user == null)
            {
                throw new InvalidOperationException("The User property of the service cannot be null.");
            }

            return user;
        }

        /// <summary>
        /// Gets the tenant of the current user.
        /// </summary>
        /// <returns> Current tenant information. </returns>
        public static Tenant GetTenant(this IAuthenticationService service)
        {
            // GetUser throws first when there is no user, so either missing value ends in
            // InvalidOperationException.
            var tenant = service.GetUser().Tenant;
            if (tenant == null)
            {
                throw new InvalidOperationException("The Tenant property of the user cannot be null.");
            }

            return tenant;
        }

        #endregion
    }
}
