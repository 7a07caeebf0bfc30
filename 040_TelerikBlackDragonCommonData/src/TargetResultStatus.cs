namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// Per-target result; Failure is 0, so a default value reads as failure.
    /// </summary>
    public enum TargetResultStatus
    {
        Failure,
        Skipped,
        Success
    }
}
