/*
 * Holds one group of timeline items under a GroupKey and raises change notifications for its three
 * properties. Assigning DataGroups also replaces DataItems with the flattened items of those
 * groups.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Telerik.Windows.Controls.Timeline
{
    public class TimelineDataItemGroup : INotifyPropertyChanged
    {
        internal const string DataGroupsPropertyName = "DataGroups";
        internal const string DataItemsPropertyName = "DataItems";
        internal const string GroupKeyPropertyName = "GroupKey";

        private string groupKey;

        private IEnumerable<TimelineDataItem> dataItems;

        private List<TimelineGroupData> dataGroups;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The empty DataItems list is replaced at once, because assigning DataGroups recomputes
        /// DataItems as a query over the new, empty group list.
        /// </summary>
        public TimelineDataItemGroup(string groupKey)
        {
            this.GroupKey = groupKey;
            this.DataItems = new List<TimelineDataItem>();
            this.DataGroups = new List<TimelineGroupData>();
        }

        public string GroupKey
        {
            get
            {
                return this.groupKey;
            }
            internal set
            {
                // Setters skip equal values, so reassigning the same string or reference raises no
                // PropertyChanged.
                if (this.groupKey == value)
                {
                    return;
                }

                this.groupKey = value;
                this.OnPropertyChanged(GroupKeyPropertyName);
            }
        }

        public IEnumerable<TimelineDataItem> DataItems
        {
            get
            {
                return this.dataItems;
            }
            internal set
            {
                if (this.dataItems == value)
                {
                    return;
                }

                this.dataItems = value;
                this.OnPropertyChanged(DataItemsPropertyName);
            }
        }

        public List<TimelineGroupData> DataGroups
        {
            get
            {
                return this.dataGroups;
            }
            internal set
            {
                if (this.dataGroups == value)
                {
                    return;
                }

                this.dataGroups = value;
                this.OnPropertyChanged(DataGroupsPropertyName);
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {

            if (propertyName == DataGroupsPropertyName)
            {
                // The query is deferred, so it reflects groups added to the same list later and
                // skips groups whose DataItems is null. Setting DataItems here raises the
                // DataItems notification before the DataGroups one.
                this.DataItems = this.DataGroups.Where(group => group.DataItems != null).SelectMany(group => group.DataItems);
            }

            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
