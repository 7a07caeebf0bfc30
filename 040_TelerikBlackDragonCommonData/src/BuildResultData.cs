namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// All information about a build action.
    /// </summary>
    public class BuildResultData
    {
        /// <summary>
        /// Error details grouped by project.
        /// </summary>
        public BuildIssueData[] Errors { get; set; }

        /// <summary>
        /// Warning details grouped by project.
        /// </summary>
        public BuildIssueData[] Warnings { get; set; }

        /// <summary>
        /// The full log of the build.
        /// </summary>
        public string Output { get; set; }

        /// <summary>
        /// Job status conveyed through MSBuild targets.
        /// </summary>
        public ResultByType ResultsByTarget { get; set; }

        /// <summary>
        /// Starts with empty arrays and an empty map, so readers never have to check for null.
        /// </summary>
        public BuildResultData()
        {
            Errors = new BuildIssueData[0];
            Warnings = new BuildIssueData[0];
            ResultsByTarget = new ResultByType();
        } 
    }
}
