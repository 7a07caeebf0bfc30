/*
 * Turns a FileSystemReference into a URI for binding. The reference is resolved to a client path
 * through a local-storage service, and the URI points at that path only when the file is actually
 * on disk; otherwise the configured fallback is returned. Conversion is one-way.
 */
using System;
using System.Windows.Data;
using System.IO;
using Telerik.BlackDragon.Common.IO;
using System.Globalization;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.UI.Converters
{
    public class FileSystemReferenceToUriConverter : IValueConverter
    {
        public Uri NonExistentFileUri
        {
            get; set;
        }

        /// <summary>
        /// Lazily resolved with thread-safe initialization, so the service locator is first queried
        /// on the first Convert call rather than when the converter is constructed.
        /// </summary>
        private readonly Lazy<ILocalStorage> localStorageLazy;

        public FileSystemReferenceToUriConverter()
        {
            this.localStorageLazy = new Lazy<ILocalStorage>(
                () => ServiceLocator.Current.GetInstance<ILocalStorage>(), true);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fileReference = value as FileSystemReference;
            if (fileReference == null)
            {
                return null;
            }

            var localFilePath = this.localStorageLazy.Value.GetClientPath(fileReference);

            // A missing file, or a path File.Exists cannot check, falls through to the fallback
            // URI.
            if (File.Exists(localFilePath))
            {
                return new Uri(localFilePath, UriKind.Absolute);
            }

            // Null unless the property was set.
            return this.NonExistentFileUri;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
