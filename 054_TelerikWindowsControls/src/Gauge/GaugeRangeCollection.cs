/*
 * A freezable list of ranges and range groups. Setting ItemTemplate copies the template into the
 * Children of every group currently in the list.
 */
using System.Windows;
using System.Windows.Controls;
namespace Telerik.Windows.Controls.Gauge {
    public class GaugeRangeCollection : FreezableCollection<RangeEventSource>, ITemplatedCollection {
        private DataTemplate itemTemplate;
        public GaugeRangeCollection() {
        }
        public DataTemplate ItemTemplate {
            get {
                return this.itemTemplate;
            }
            set {
                this.itemTemplate = value;
                // Only items present at this moment are updated. A group added later receives the
                // template when its parent GaugeRangeGroup attaches it.
                foreach (RangeEventSource rangeEventSource in this) {
                    GaugeRangeGroup item = rangeEventSource as GaugeRangeGroup;
                    if (item != null) {
                        item.Children.ItemTemplate = value;
                    }
                }
            }
        }
        public DataTemplateSelector ItemTemplateSelector {
            get;
            set;
        }
    }
}
