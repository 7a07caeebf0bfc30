using System.Windows;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Defines the base class for data mapping selectors. 
    /// </summary>
    public abstract class DataMappingSelector
    {
        /// <summary>
        /// The internal constructor keeps derived selectors inside this assembly.
        /// </summary>
        internal DataMappingSelector()
        {
        }
        /// <summary>
        /// When implemented in derived class, determines wether the passed data mapping is eligible to
        /// be applied to the passed item.
        /// </summary>
        /// <param name="mapping">The mapping applying the specified value type.</param>
        /// <param name="item">The item, containing the value which will be checked for eligibility.</param>
        /// <returns>True when the mapping is eligible to be applied to the item.</returns>
        public abstract bool IsDataMappingEligible(MappingBase mapping, RadTreeMapItem item);
    }
}
