using System;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Controls the EULA agreement.
    /// </summary>
    public interface IEulaService
    {
        /// <summary>
        /// Occurs when the EULA agreement is required.
        /// </summary>
        event EventHandler EulaAgreementRequired;

        /// <summary>
        /// Occurs after EULA has been agreed.
        /// </summary>
        event EventHandler EulaAgreed;

        /// <summary>
        /// Agrees to the EULA.
        /// </summary>
        Task AgreeToEulaAsync();
    }
}
