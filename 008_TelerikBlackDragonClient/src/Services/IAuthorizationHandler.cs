using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Manages the non-interactive authorization procedures.
    /// </summary>
    public interface IAuthorizationHandler
    {
        /// <summary>
        /// Handles the silent authorization at login.
        /// </summary>
        /// <param name="user">The user to be authorized.</param>
        Task HandleAuthorizationAsync(IUser user);
    }
}
