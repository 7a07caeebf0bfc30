using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// A contract defining the features of an <see cref="IMobileApplication"/> that is based on the Ion framework.
    /// </summary>
    public interface IIonApplication : IMobileApplication
    {
        /// <summary>
        /// Configures the live synchronize.
        /// </summary>
        /// <param name="liveSyncUrl">The live sync URL.</param>
        Task ConfigureLiveSyncAsync(string liveSyncUrl);
    }
}
