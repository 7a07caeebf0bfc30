using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// A dictionary of target result statuses, where the key is the name of the target.
    /// </summary>
    public class ResultByType : Dictionary<string, TargetResultData>
    {
        /// <summary>
        /// Keys use the default comparer, so target names are case-sensitive.
        /// </summary>
        public ResultByType()
        {
        }

        public ResultByType(IDictionary<string, TargetResultData> source)
            : base(source)
        {
        }
    }
}
