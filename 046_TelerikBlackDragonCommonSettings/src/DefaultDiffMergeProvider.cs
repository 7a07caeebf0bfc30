namespace Telerik.BlackDragon.Common.Settings
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Setting objects and data contracts are diffed and merged member by member; every other value as a whole.
    /// </summary>
    public class DefaultDiffMergeProvider : IDiffMergeProvider
    {
        public bool IsStandardDiffMergeStrategyObject(object mergeObject)
        {
            return mergeObject is ISettingObject
                || mergeObject.GetType().GetCustomAttributes(typeof(DataContractAttribute), false).Length > 0;
        }
    }
}
