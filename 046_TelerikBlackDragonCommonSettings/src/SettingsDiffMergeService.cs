/*
 * Computes, applies and copies differences between settings objects. Merge and Diff first handle
 * nulls, objects with their own strategy and type checks. When any registered provider claims an
 * object, they walk its fields and properties into a fresh instance of the same type; otherwise
 * they treat it as a single value. Diff marks an unchanged value with null, and Merge keeps the
 * first value wherever the second is null, so both follow one convention. Copies use a
 * DataContractSerializer round trip only for data-contract or IXmlSerializable objects; any other
 * object comes back as the same reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Settings
{
    /// <summary>
    /// Exported through MEF under the ISettingsDiffMergeService contract, so consumers import the
    /// interface rather than this class.
    /// </summary>
    [Export(typeof(ISettingsDiffMergeService))]
    public class SettingsDiffMergeService : ISettingsDiffMergeService
    {
        /// <summary>
        /// Starts with the default provider; Register only appends. IsStandardDiffMergeStrategy
        /// asks every entry, so adding a provider can only widen which objects get member-wise
        /// handling.
        /// </summary>
        private readonly List<IDiffMergeProvider> diffMergeProviders = new List<IDiffMergeProvider>()
                                                                               {
                                                                                   new DefaultDiffMergeProvider()
                                                                               };

        public void Register(IDiffMergeProvider diffMergeProvider)
        {
            this.diffMergeProviders.Add(diffMergeProvider);
        }

        /// <summary>
        /// Goes through DeepCloneCore, so for a type that is neither data-contract attributed nor
        /// IXmlSerializable the returned value is the very object passed in.
        /// </summary>
        public T DeepClone<T>(T value)
        {
            return (T)this.DeepCloneCore(value);
        }

        /// <summary>
        /// The order of checks matters: a null first wins over everything, and a custom strategy on
        /// the first object is used before the second is checked for null or for matching type.
        /// </summary>
        public object Merge(object firstObject, object secondObject)
        {
            // If the first object is null, perform a deep clone of the second and return it
            if (firstObject == null)
            {
                return this.DeepCloneCore(secondObject);
            }

            if (firstObject is ICustomDiffMergeStrategy)
            {
                // MergeWith may be handed a null second object, because that check comes after
                // this one.
                return ((ICustomDiffMergeStrategy)firstObject).MergeWith(secondObject);
            }

            // It's and "else" statement, so we're sure the first one isn't null 
            if (secondObject == null)
            {
                return this.DeepCloneCore(firstObject);
            }

            // Exact runtime types are compared, so merging a derived instance with a base instance
            // throws even though they are related.
            if (firstObject.GetType() != secondObject.GetType())
            {
                throw new ArgumentException(
                    string.Format(
                        "Tried to merge objects of different types: Type 1 = {0}, Type 2 = {1}",
                        firstObject.GetType(),
                        secondObject.GetType()));
            }

            if (this.IsStandardDiffMergeStrategy(firstObject))
            {
                return this.MergeFieldsAndProperties(firstObject, secondObject);
            }

            // Value-like objects are replaced wholesale: if no provider claims Int32, Merge(1, 2)
            // reaches here and returns 2.
            return this.DeepCloneCore(secondObject);
        }

        private bool IsStandardDiffMergeStrategy(object mergeObject)
        {
            // Returns at the first provider that answers true, so provider order does not change
            // the outcome.
            foreach (var diffMergeProvider in this.diffMergeProviders)
            {
                if (diffMergeProvider.IsStandardDiffMergeStrategyObject(mergeObject))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A null result means "no change"; a non-null result holds only what differs and can be
        /// fed back to Merge as its second argument.
        /// </summary>
        public object Diff(object original, object modified)
        {
            if (original == null)
            {
                return this.DeepCloneCore(modified);
            }

            if (modified == null)
            {
                // A modified value of null gives the same null result as an unchanged value.
                return null;
            }

            if (original is ICustomDiffMergeStrategy)
            {
                // Runs before the type comparison and calls DiffWith on the modified object,
                // passing the original as the argument.
                return ((ICustomDiffMergeStrategy)modified).DiffWith(original);
            }

            if (original.GetType() != modified.GetType())
            {
                throw new ArgumentException(
                    string.Format(
                        "Tried to diff objects of different types: Type 1 = {0}, Type 2 = {1}",
                        original.GetType(),
                        modified.GetType()));
            }

            if (this.IsStandardDiffMergeStrategy(original))
            {
                return this.DiffFieldsAndProperties(original, modified);
            }

            // Uses Equals on the single value: Diff(5, 5) returns null, Diff(5, 7) returns 7.
            if (!original.Equals(modified))
            {
                return this.DeepCloneCore(modified);
            }

            return null;
        }
        
        /// <summary>
        /// Creates a new instance of the specified type, performing lookup for a default constructor first.
        /// </summary>
        /// <param name="type">The type of object to be initialized.</param>
        public object CreateNewInstance(Type type)
        {
            // GetConstructor with an empty type array only finds a public instance constructor, so
            // a type whose parameterless constructor is non-public also ends in the exception
            // below.
            var constructor = type.GetConstructor(new Type[0]);
            if (constructor == null)
            {
                throw new TypeCreationException(
                    $"Could not create object of type {type}, because there is no parameterless constructor");
            }

            return constructor.Invoke(new object[0]);
        }

        private object MergeFieldsAndProperties(object firstObject, object secondObject)
        {
            // The fresh instance starts from its constructor's values; members that are not
            // selected below keep those values.
            var merged = this.CreateNewInstance(firstObject.GetType());

            var isDataContractAttributedType = IsDataContractAttributedType(firstObject.GetType());

            // The lambdas recurse into Merge, so nested objects are merged member by member at
            // every depth that a provider claims.
            this.MergeFields(
                firstObject,
                isDataContractAttributedType,
                secondObject,
                merged,
                (x, y) => this.Merge(x, y));

            this.MergeProperties(
                firstObject,
                isDataContractAttributedType,
                secondObject,
                merged,
                (x, y) => this.Merge(x, y));

            return merged;
        }

        private object DiffFieldsAndProperties(object original, object modified)
        {
            var hasPropertyChanged = false;

            var diff = this.CreateNewInstance(original.GetType());

            var isDataContractAttributedType = IsDataContractAttributedType(original.GetType());

            hasPropertyChanged = this.MergeFields(
                                    original,
                                    isDataContractAttributedType,
                                    modified,
                                    diff,
                                    (x, y) => this.Diff(x, y));
            // The call sits to the left of the || so properties are always visited and written,
            // even when a field already changed.
            hasPropertyChanged = this.MergeProperties(
                                    original,
                                    isDataContractAttributedType,
                                    modified,
                                    diff,
                                    (x, y) => this.Diff(x, y)) || hasPropertyChanged;

            // Every selected member diffed to null, so the whole object counts as unchanged.
            if (!hasPropertyChanged)
            {
                return null;
            }

            return diff;
        }

        /// <summary>
        /// Shared by merge and diff: it applies func to each selected property pair, writes the
        /// result into defaultInstance and reports whether any result was non-null.
        /// </summary>
        private bool MergeProperties(
            object original,
            bool isDataContractAttributedType,
            object modified,
            object defaultInstance,
            Func<object, object, object> func)
        {
            var hasPropertyChanged = false;

            foreach (var propertyInfo in this.GetAllPropertyInfos(original.GetType()))
            {
                // Skip properties that cannot be both read and written, and indexers
                if (!propertyInfo.CanRead || !propertyInfo.CanWrite || propertyInfo.GetIndexParameters().Length != 0)
                {
                    continue;
                }

                bool mergingPropertyCondition;

                if (isDataContractAttributedType)
                {
                    mergingPropertyCondition = this.HasDataMemberAttribute(propertyInfo);
                }
                else
                {
                    // GetGetMethod and GetSetMethod without arguments return only public
                    // accessors, so plain types contribute only properties with a public getter
                    // and a public setter.
                    mergingPropertyCondition = propertyInfo.GetGetMethod() != null && propertyInfo.GetSetMethod() != null;
                }

                if (mergingPropertyCondition)
                {
                    var originalValue = propertyInfo.GetValue(original);
                    var modifiedValue = propertyInfo.GetValue(modified);

                    var mergedValue = func(originalValue, modifiedValue);

                    if (!hasPropertyChanged && mergedValue != null)
                    {
                        hasPropertyChanged = true;
                    }

                    // Null results are written too, which overwrites whatever the constructor put
                    // into the new instance.
                    propertyInfo.SetValue(defaultInstance, mergedValue);
                }
            }

            return hasPropertyChanged;
        }

        private bool MergeFields(
            object original,
            bool isDataContractAttributedType,
            object modified,
            object defaultInstance,
            Func<object, object, object> func)
        {
            var hasPropertyChanged = false;

            foreach (var fieldInfo in this.GetAllFieldInfos(original.GetType()))
            {
                bool mergingPropertyCondition;

                if (isDataContractAttributedType)
                {
                    mergingPropertyCondition = this.HasDataMemberAttribute(fieldInfo);
                }
                else
                {
                    // Plain types contribute only public fields; the private backing fields of
                    // auto-properties are skipped here and handled through their properties
                    // instead.
                    mergingPropertyCondition = fieldInfo.IsPublic;
                }

                if (mergingPropertyCondition)
                {
                    var originalValue = fieldInfo.GetValue(original);
                    var modifiedValue = fieldInfo.GetValue(modified);

                    var mergedValue = func(originalValue, modifiedValue);

                    if (!hasPropertyChanged && mergedValue != null)
                    {
                        hasPropertyChanged = true;
                    }

                    fieldInfo.SetValue(defaultInstance, mergedValue);
                }
            }

            return hasPropertyChanged;
        }

        private bool HasDataMemberAttribute(MemberInfo memberInfo)
        {
            return memberInfo.GetCustomAttributes(typeof(DataMemberAttribute), true).Length > 0 ||
                   memberInfo.GetCustomAttributes(typeof(IgnoreDataMemberAttribute), true).Length > 0;
        }

        /// <summary>
        /// Walking BaseType with DeclaredOnly at each level also reaches private fields declared in
        /// base classes, which GetFields on the derived type alone would not return.
        /// </summary>
        private IEnumerable<FieldInfo> GetAllFieldInfos(Type type)
        {
            while (type != null)
            {
                foreach (var fieldInfo in type.GetFields(
                                                    BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    yield return fieldInfo;
                }

                type = type.BaseType;
            }
        }

        /// <summary>
        /// Same walk as for fields, so private properties declared in base classes are included as
        /// well.
        /// </summary>
        private IEnumerable<PropertyInfo> GetAllPropertyInfos(Type type)
        {
            while (type != null)
            {
                foreach (var propertyInfo in type.GetProperties(
                                                    BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    yield return propertyInfo;
                }

                type = type.BaseType;
            }
        }

        private object DeepCloneCore(object clonedObject)
        {
            if (clonedObject == null)
            {
                return null;
            }

            // Boxed primitives are returned unchanged; string is not primitive, so it falls
            // through to the last branch and is returned as the same reference.
            if (clonedObject.GetType().IsPrimitive)
            {
                return clonedObject;
            }

            if (IsDataContractAttributedType(clonedObject.GetType()) || clonedObject is System.Xml.Serialization.IXmlSerializable)
            {
                // The serializer is built for the runtime type, so a derived instance is copied as
                // itself.
                var serializer = new DataContractSerializer(clonedObject.GetType());

                using (var stream = new System.IO.MemoryStream())
                {
                    serializer.WriteObject(stream, clonedObject);
                    // Writing leaves the stream positioned at its end, so it must be rewound
                    // before ReadObject can read anything.
                    stream.Seek(0, System.IO.SeekOrigin.Begin);

                    return serializer.ReadObject(stream);
                }
            }
            else
            {
                // No copy is made here, so the caller shares this object with the source.
                return clonedObject;
            }
        }

        private static bool IsDataContractAttributedType(Type type)
        {
            // Passing false means only a DataContract attribute declared on the type itself
            // counts, not one on a base class.
            return type.GetCustomAttributes(typeof(DataContractAttribute), false).Length > 0;
        }
    }
}
