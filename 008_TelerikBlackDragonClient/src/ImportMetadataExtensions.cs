/*
 * Converts MEF import metadata between its raw form, a string-to-object dictionary, and typed
 * metadata views. AttributedModelServices.GetMetadataView builds the typed view. The Lazy overload
 * re-wraps an import so that its value is still created on demand. ToDictionaryView goes the other
 * way by reading properties through reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;

namespace Telerik.BlackDragon.Client
{
    public static class ImportMetadataExtensions
    {
        public static TMetadata ToMetadataView<TMetadata>(this IDictionary<string, object> metadata)
        {
            return AttributedModelServices.GetMetadataView<TMetadata>(metadata);
        }

        public static Lazy<TContent, TMetadata> ToMetadataView<TContent, TMetadata>(this Lazy<TContent, IDictionary<string, object>> import)
        {
            // The metadata view is built right away, while import.Value is read only when the new
            // Lazy is first accessed.
            return new Lazy<TContent, TMetadata>(() => import.Value, import.Metadata.ToMetadataView<TMetadata>());
        }

        public static IDictionary<string, object> ToDictionaryView<TMetadata>(this TMetadata metadata)
        {
            var result = new Dictionary<string, object>();
            // Uses the compile-time TMetadata rather than the runtime type of metadata, so
            // properties that only the runtime type adds are left out.
            var properties = typeof(TMetadata).GetProperties();

            foreach (var property in properties)
            {
                string name = property.Name;
                var value = property.GetValue(metadata);
                result.Add(name, value);
            }

            return result;
        }
    }
}
