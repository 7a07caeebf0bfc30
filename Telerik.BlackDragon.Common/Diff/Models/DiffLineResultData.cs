namespace Telerik.BlackDragon.Common.Diff.Models
{
    /// <summary>
    /// One line of a diff or conflict listing as the version control service returns it.
    /// </summary>
    public class DiffLineResultData
    {
    }
}
