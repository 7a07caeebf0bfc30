/*
 * Wraps one source object and presents a fixed list of projected properties both to
 * type-descriptor consumers, through ICustomTypeDescriptor, and to dynamic member access, through
 * DynamicObject. Equality and hashing follow the wrapped source, so two projections of the same
 * object are equal. A dynamic conversion to a type the source fits returns the source itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;

namespace Telerik.BlackDragon.Client.UI.ViewModels.Projections
{
    public class ProjectionObject : DynamicObject, ICustomTypeDescriptor, INotifyPropertyChanged
    {
        private readonly object projectionSource;
        private readonly PropertyDescriptorCollection propertyDescriptors;

        public event PropertyChangedEventHandler PropertyChanged;

        internal object ProjectionSource
        {
            get { return this.projectionSource; }
        }

        internal ProjectionObject(object projectionSource, IEnumerable<ProjectionPropertyDecriptor> propertyDescriptors)
        {
            this.projectionSource = projectionSource;
            // ToArray copies the descriptors once, so later changes to the passed sequence do not
            // affect this object.
            this.propertyDescriptors = new PropertyDescriptorCollection(propertyDescriptors.ToArray());
        }

        public AttributeCollection GetAttributes()
        {
            return AttributeCollection.Empty;
        }

        public string GetClassName()
        {
            // Needs a non-null source; GetComponentName reuses this name.
            return this.ProjectionSource.GetType().Name;
        }

        public string GetComponentName()
        {
            return this.GetClassName();
        }

        public TypeConverter GetConverter()
        {
            return new TypeConverter();
        }

        public EventDescriptor GetDefaultEvent()
        {
            return null;
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return null;
        }

        public object GetEditor(Type editorBaseType)
        {
            return null;
        }

        public EventDescriptorCollection GetEvents()
        {
            return EventDescriptorCollection.Empty;
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return EventDescriptorCollection.Empty;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return this.propertyDescriptors;
        }

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Returns the same projected columns as the parameterless overload.
            return this.propertyDescriptors;
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The projection itself owns every property, matching TryGetMember, which passes this
            // object to the descriptor.
            return this;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return this.propertyDescriptors.OfType<PropertyDescriptor>().Select(
                pd => pd.Name);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Looks up by descriptor name, case-insensitively when the binder asks for it; an
            // unknown name returns false, which makes the dynamic call fail.
            var descriptor = this.propertyDescriptors.Find(binder.Name, binder.IgnoreCase);

            if (descriptor != null)
            {
                result = descriptor.GetValue(this);
                return true;
            }

            result = default(object);
            return false;
        }

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            // For example, (T)dynamicProjection returns the wrapped source when T is its type or a
            // base type; other targets fall back to DynamicObject, which returns false.
            if (this.ProjectionSource != null && binder.Type.IsAssignableFrom(this.ProjectionSource.GetType()))
            {
                result = this.ProjectionSource;
                return true;
            }

            return base.TryConvert(binder, out result);
        }

        public override bool Equals(object obj)
        {
            var projection = obj as ProjectionObject;
            return projection != null && object.Equals(this.ProjectionSource, projection.ProjectionSource);
        }

        public override int GetHashCode()
        {
            const int baseHash = 24601;

            // A null source hashes to 24601; otherwise the source hash is XORed with it, keeping
            // equal projections at equal hashes.
            return baseHash ^ (ProjectionSource != null ? ProjectionSource.GetHashCode() : 0);
        }

        public void RaisePropertyChanged(string propertyName)
        {
            // Reading the handler once means an unsubscribe between the null check and the call
            // cannot leave a null delegate.
            var localHandler = this.PropertyChanged;
            if (localHandler != null)
            {
                localHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
