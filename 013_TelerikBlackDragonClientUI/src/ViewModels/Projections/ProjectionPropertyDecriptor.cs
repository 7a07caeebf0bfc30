/*
 * Describes one read-only column of a projection. Its name and type come from an
 * ISelectDescriptor. Its value comes from a delegate compiled once in the constructor from the
 * descriptor's select expression. GetValue unwraps a ProjectionObject to its ProjectionSource
 * before projecting, and otherwise projects the component as given. Setting or resetting a value
 * throws InvalidOperationException, and no value is reported as resettable or serializable.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Telerik.Windows.Data;

namespace Telerik.BlackDragon.Client.UI.ViewModels.Projections
{
    internal class ProjectionPropertyDecriptor : PropertyDescriptor
    {
        private readonly ISelectDescriptor selectDescriptor;

        private readonly Func<object, object> projector;

        public override bool CanResetValue(object component)
        {
            return false;
        }

        /// <summary>
        /// The projector casts its argument to the source type given to the constructor. A
        /// component that is neither a ProjectionObject nor an instance of that type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public override object GetValue(object component)
        {
            var pObject = component as ProjectionObject;
            if (pObject != null)
            {
                return this.projector(pObject.ProjectionSource);
            }

            return this.projector(component);
        }

        public override void ResetValue(object component)
        {
            throw new InvalidOperationException();
        }

        public override void SetValue(object component, object value)
        {
            throw new InvalidOperationException();
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }

        public override Type ComponentType
        {
            get
            {
                return typeof(ProjectionObject);
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public override Type PropertyType
        {
            get
            {
                return this.selectDescriptor.ProjectedMemberType;
            }
        }

        internal ProjectionPropertyDecriptor(ISelectDescriptor selectDescriptor, Type projectionSourceType)
            : base(selectDescriptor.ProjectedMemberName, new Attribute[] { })
        {
            this.selectDescriptor = selectDescriptor;

            this.projector = CreateProjector(selectDescriptor, projectionSourceType);
        }

        private static Func<object, object> CreateProjector(ISelectDescriptor selectDescriptor, Type projectionSourceType)
        {
            // Builds the lambda object => (object)select((SourceType)object). The object-typed
            // parameter lets one delegate signature fit any source type. The first Convert
            // restores the source type for the select expression, and the second boxes or up-casts
            // the result. Compiling here once means each later value read costs only a delegate
            // call.
            var param = Expression.Parameter(typeof(object));

            Expression paramAsSourceType = Expression.Convert(param, projectionSourceType);
            Expression projected = selectDescriptor.CreateSelectExpression(paramAsSourceType);

            Expression projectedAsObject = Expression.Convert(projected, typeof(object));
            Expression<Func<object, object>> lambda = Expression.Lambda<Func<object, object>>(projectedAsObject, new[] { param });

            var projector = lambda.Compile();

            return projector;
        }
    }
}
