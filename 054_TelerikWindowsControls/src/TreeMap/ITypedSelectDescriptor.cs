using System.ComponentModel;
using Telerik.Windows.Data;
namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// An interface that represents <see cref="ISelectDescriptor"/> which targets a properties of a named type.
    /// </summary>
    public interface ITypedSelectDescriptor : ISelectDescriptor, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets a <see cref="System.String"/> representing the name of the type of the items for which this descriptor applies.
        /// </summary>
        string TypeName { get; set; }
    }
}
