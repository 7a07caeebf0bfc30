using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents a collection of <see cref="int"/>s used as an interval span collection for a <see cref="IntervalBase"/>.
    /// </summary>
    public class IntervalSpanCollection : ObservableCollection<int>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IntervalSpanCollection" /> class.
        /// </summary>
        public IntervalSpanCollection()
        {
        
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IntervalSpanCollection" /> class.
        /// </summary>
        /// <param name="collection">The collection.</param>
        public IntervalSpanCollection(IEnumerable<int> collection) : base(collection)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IntervalSpanCollection" /> class.
        /// </summary>
        /// <param name="list">The list.</param>
        public IntervalSpanCollection(List<int> list) : base(list)
        { 
            
        }
    }
}
