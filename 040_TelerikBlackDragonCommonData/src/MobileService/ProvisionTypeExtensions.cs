/*
 * Decides whether a provision type allows over the air installation by checking it against a fixed
 * set.
 */
namespace Telerik.BlackDragon.Common.Data.MobileService
{
    using System.Collections.Generic;
    using System.Linq;

    public static class ProvisionTypeExtensions
    {
        public const string ProvisionTypeProperty = "ProvisionType";

        /// <summary>
        /// Only AdHoc and Enterprise qualify. Any other value, including an undefined integer cast
        /// to ProvisionType, yields false.
        /// </summary>
        private static readonly IEnumerable<ProvisionType> overTheAirSupportedTypes = new[] { ProvisionType.AdHoc, ProvisionType.Enterprise };

        public static bool IsOverTheAirInstallationSupported(this ProvisionType provisionType)
        {
            return overTheAirSupportedTypes.Contains(provisionType);
        }
    }
}
