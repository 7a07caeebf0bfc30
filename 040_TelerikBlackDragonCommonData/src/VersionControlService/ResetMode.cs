/*
 * Chooses how Reset treats local and history changes, as each member's Description states.
 */
using System.ComponentModel;

namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    public enum ResetMode
    {
        [Description("Hard reset (discards both the local and the history changes)")]
        Hard,
        [Description("Soft reset (preserves both the local and the history changes)")]
        Soft
    }
}
