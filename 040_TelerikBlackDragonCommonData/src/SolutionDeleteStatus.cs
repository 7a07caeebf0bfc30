namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// Result of deleting a solution; its only member, Success, is 0.
    /// </summary>
    public enum SolutionDeleteStatus
    {
        Success
    }
}
