/*
 * Bundles the codesigning, provisioning and solution settings interfaces into one object. Each one
 * stays null until assigned.
 */
namespace Telerik.BlackDragon.Common.Data
{
    public class SettingsData
    {
        public ICodesigningIdentitySettings CodesigningSettings { get; set; }

        public IMobileProjectProvisionSettings ProvisionSettings { get; set; }

        public ISolutionSettings SolutionSettings { get; set; }
    }
}
