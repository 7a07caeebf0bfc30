/*
 * Turns the attributes of a Windows Phone app manifest's App element into a typed record.
 * FromAttributeCollection reads four named attributes through GetAttribute and parses two of them,
 * so one missing or malformed attribute stops the whole record from being built.
 */
using System;
using System.Xml;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
    public class AppManifest
    {
        public const string WMAppManifestFile = "WMAppManifest.xml";
        private const string GenreAttributeName = "Genre";
        private const string ProductIdAttributeName = "ProductID";
        private const string VersionAttributeName = "Version";
        private const string RuntimeTypeAttributeName = "RuntimeType";
        private const string NativeRuntimeType = "Modern Native";

        /// <summary>
        /// ProductID attribute in the WMAppManifest.xml file
        /// </summary>
        public Guid XapGuid { get; set; }

        /// <summary>
        /// Whether the application is build for WinRT (Modern Native) 
        /// </summary>
        public bool IsNative { get; set; }
        public Version AppVersion { get; set; }
        public string Genre { get; set; }

        /// <summary>
        /// Guid.Parse and the Version constructor throw on badly formed text; for example, a
        /// Version of "1" is rejected because major and minor are both needed. IsNative compares
        /// ignoring case, so "modern native" also counts, and any other value gives false.
        /// </summary>
        public static AppManifest FromAttributeCollection(XmlAttributeCollection collection)
        {
            return new AppManifest
            {
                XapGuid = Guid.Parse(GetAttribute(collection, AppManifest.ProductIdAttributeName)),
                AppVersion = new Version(GetAttribute(collection, AppManifest.VersionAttributeName)),
                IsNative = string.Equals(GetAttribute(collection, AppManifest.RuntimeTypeAttributeName), AppManifest.NativeRuntimeType, StringComparison.OrdinalIgnoreCase),
                Genre = GetAttribute(collection, AppManifest.GenreAttributeName),
            };
        }

        /// <summary>
        /// Returns the attribute's text and never null; a missing attribute throws with its name in
        /// the message.
        /// </summary>
        private static string GetAttribute(XmlAttributeCollection collection, string attributeName)
        {
            var result = collection[attributeName];

            if (result != null)
            {
                return result.Value;
            }

            throw new Exception("Cannot find attribute: " + attributeName);
        }
    }
}
