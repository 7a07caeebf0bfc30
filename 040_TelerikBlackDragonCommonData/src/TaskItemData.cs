using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// Represents the output of an MSBuild task: an item and its associated metadata.
    /// </summary>
    /// <remarks>
    /// When a contract is added for DataContract, use only metadata instead of the item directly.
    /// </remarks>
    public class TaskItemData : Dictionary<string, string>
    {
        /// <summary>
        /// Associated with <see cref="Keys">keys</see> or <see cref="Values">values</see>.
        /// </summary>
        public string ItemSpec { get; set; }

        /// <summary>
        /// All other custom data associated with the item.
        /// </summary>
        public Dictionary<string, string> Properties { get; set; }

        /// <summary>
        /// Properties starts empty while the dictionary base also stays empty.
        /// </summary>
        public TaskItemData()
        {
            Properties = new Dictionary<string, string>();
        }

        /// <summary>
        /// The same pairs are copied into both the base dictionary and Properties, as two
        /// independent copies.
        /// </summary>
        public TaskItemData(IDictionary<string, string> dictionary)
            : base(dictionary)
        {
            Properties = new Dictionary<string, string>(dictionary);
        }
    }
}
