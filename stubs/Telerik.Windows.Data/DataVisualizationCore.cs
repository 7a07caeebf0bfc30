// Stand-in for the data core pieces (Telerik.Windows.Data) the data visualization controls use: the item-change
// notification of projected views, the cancellable collection-changing event and the member select descriptor.
using System;

namespace Telerik.Windows.Data
{
    /// <summary>A collection that tells when one of its items changed.</summary>
    public interface INotifyItemChanged
    {
        event EventHandler<ItemChangedEventArgs> ItemChanged;
    }
}

namespace Telerik.Windows.Data
{
    using System.ComponentModel;

    /// <summary>A collection is about to change; a listener can cancel the change.</summary>
    public class CollectionChangingEventArgs : CancelEventArgs
    {
        public CollectionChangingEventArgs(CollectionChangeAction action, object item, int index)
        {
            this.Action = action;
            this.Item = item;
            this.Index = index;
        }

        public CollectionChangeAction Action { get; private set; }

        public object Item { get; private set; }

        public int Index { get; private set; }
    }
}

namespace Telerik.Windows.Data
{
    using System.ComponentModel;
    using System.Linq.Expressions;

    /// <summary>Projects the member SourceMemberName of an item to the member ProjectedMemberName.</summary>
    public class SelectDescriptor : ISelectDescriptor, INotifyPropertyChanged
    {
        private string sourceMemberName;
        private string projectedMemberName;
        private Type projectedMemberType;

        public event PropertyChangedEventHandler PropertyChanged;

        public string SourceMemberName
        {
            get { return this.sourceMemberName; }
            set
            {
                this.sourceMemberName = value;
                this.OnPropertyChanged("SourceMemberName");
            }
        }

        public string ProjectedMemberName
        {
            get { return this.projectedMemberName; }
            set
            {
                this.projectedMemberName = value;
                this.OnPropertyChanged("ProjectedMemberName");
            }
        }

        public Type ProjectedMemberType
        {
            get { return this.projectedMemberType; }
            set
            {
                this.projectedMemberType = value;
                this.OnPropertyChanged("ProjectedMemberType");
            }
        }

        /// <summary>Reads SourceMemberName from the instance, converted to ProjectedMemberType when one is set.</summary>
        public virtual Expression CreateSelectExpression(Expression instance)
        {
            Expression member = Expression.PropertyOrField(instance, this.SourceMemberName);
            return this.ProjectedMemberType == null || this.ProjectedMemberType == member.Type ? member : Expression.Convert(member, this.ProjectedMemberType);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
