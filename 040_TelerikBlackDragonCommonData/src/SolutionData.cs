/*
 * A named solution with its workspace items and upgrade details.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.Collections.Generic;

    public class SolutionData
    {
        public string Name { get; set; }

        public IWorkspaceItemData[] Items { get; set; }

        public bool IsUpgradeable
        {
            get
            {
                // Reports upgradeable exactly when the IsNullOrEmpty extension returns false for
                // UpgradeDetails.
                return this.UpgradeDetails.IsNullOrEmpty()
                    ? false
                    : true;
            }
        }

        public IEnumerable<WorkspaceUpgradeInfo> UpgradeDetails { get; set; }
    }
}
