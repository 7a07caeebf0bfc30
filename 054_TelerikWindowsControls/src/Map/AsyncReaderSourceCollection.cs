using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// The converter lets XAML and other type-converter users assign a list of strings or Uris
    /// where a collection is expected.
    /// </summary>
    [TypeConverter(typeof(AsyncReaderSourceCollectionConverter))]
    public class AsyncReaderSourceCollection : System.Windows.FreezableCollection<AsyncReaderSource>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncReaderSourceCollection"/> class.
        /// </summary>
        public AsyncReaderSourceCollection()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncReaderSourceCollection"/> class.
        /// </summary>
        /// <param name="enumerable">The enumerable collection.</param>
        public AsyncReaderSourceCollection(IEnumerable enumerable)
        {
            AsyncReaderSourceCollection.GetDataFromIEnumerable(this, enumerable);
        }

        /// <summary>
        /// Performs explicit conversion from object array to AsyncReaderSourceCollection.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator AsyncReaderSourceCollection(object[] data)
        {
            return AsyncReaderSourceCollection.FromIEnumerable(data);
        }

        /// <summary>
        /// Performs explicit conversion from string collection to AsyncReaderSourceCollection.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator AsyncReaderSourceCollection(System.Collections.ObjectModel.Collection<string> data)
        {
            return AsyncReaderSourceCollection.FromIEnumerable(data);
        }

        /// <summary>
        /// Performs explicit conversion from Uri collection to AsyncReaderSourceCollection.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator AsyncReaderSourceCollection(System.Collections.ObjectModel.Collection<Uri> data)
        {
            return AsyncReaderSourceCollection.FromIEnumerable(data);
        }

        /// <summary>
        /// Performs explicit conversion from string List to AsyncReaderSourceCollection.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator AsyncReaderSourceCollection(List<string> data)
        {
            return AsyncReaderSourceCollection.FromIEnumerable(data);
        }

        /// <summary>
        /// Performs explicit conversion from Uri List to AsyncReaderSourceCollection.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>The result of the conversion.</returns>
        public static explicit operator AsyncReaderSourceCollection(List<Uri> data)
        {
            return AsyncReaderSourceCollection.FromIEnumerable(data);
        }

        #region Static members

        /// <summary>
        /// Returns null for a value that is not enumerable, so a string counts as enumerable of
        /// chars and then fails the element check below.
        /// </summary>
        internal static AsyncReaderSourceCollection FromIEnumerable(object value)
        {
            IEnumerable enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                AsyncReaderSourceCollection collection = new AsyncReaderSourceCollection();
                AsyncReaderSourceCollection.GetDataFromIEnumerable(collection, enumerable);
                return collection;
            }
            return null;
        }

        private static void GetDataFromIEnumerable(AsyncReaderSourceCollection collection, IEnumerable enumerable)
        {
            // Items are added as they are read; an invalid element throws after earlier elements
            // were already added.
            foreach (object element in enumerable)
            {
                AsyncReaderSource sourceObj = element as AsyncReaderSource;
                if (sourceObj != null)
                {
                    collection.Add(sourceObj);
                }
                else
                {
                    Uri sourceUri = element as Uri;
                    if (sourceUri == null && element is string)
                    {
                        // RelativeOrAbsolute accepts relative paths, which can then be resolved
                        // against BaseAddress.
                        sourceUri = new Uri((string)element, UriKind.RelativeOrAbsolute);
                    }
                    if (sourceUri == null)
                    {
                        throw new ArgumentException("The source should be IEnumerable of string, Uri or AsyncReaderSource.");
                    }
                    collection.Add(new AsyncReaderSource()
                    {
                        Source = sourceUri,
                    });
                }
            }
        }

        #endregion
    }
}
