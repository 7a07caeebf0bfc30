namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// The status of executing an MSBuild target.
    /// </summary>
    public class TargetResultData
    {
        /// <summary>
        /// Gets or sets the overall task result status.
        /// </summary>
        public TargetResultStatus Status { get; set; }

        /// <summary>
        /// Gets or sets the task output items, in key-value pairs.
        /// </summary>
        /// <remarks>
        /// A string is not a perfect collection, but it is the simplest data contract that we can use.
        /// When a contract is added for DataContract, use only metadata instead of the item directly.
        /// </remarks>
        public TaskItemData[] Items { get; set; }

        /// <summary>
        /// Gets a result that contains no logic except failure.
        /// </summary>
        public static TargetResultData Failed
        {
            // Returns a new instance on every read, so callers can change the result safely; Items
            // is left null.
            get { return new TargetResultData { Status = TargetResultStatus.Failure }; }
        }
    }
}
