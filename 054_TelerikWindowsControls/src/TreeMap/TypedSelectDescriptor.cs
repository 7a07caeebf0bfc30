using System.Linq.Expressions;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// A <see cref="SelectDescriptor"/> that applied only if the name of the type instantiating it 
    /// equals the defined type name.
    /// </summary>
    public class TypedSelectDescriptor : SelectDescriptor, ITypedSelectDescriptor
    {
        #region ITypedSelectDescriptor members

        /// <summary>
        /// Gets or sets the the name of the type, which the instance of the class will be applied to.
        /// </summary>
        public string TypeName
        {
            // Compared exactly with the short Type.Name of each source item; an empty or null name
            // makes the descriptor apply to every type.
            get;
            set;
        }

        #endregion
    }
}
