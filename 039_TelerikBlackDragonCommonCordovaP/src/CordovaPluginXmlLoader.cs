/*
 * Builds a CordovaPlugin from a plugin XML document, which can come from a file path, a stream or
 * a string; all three entry points end in the XDocument overload. That overload reads the identity
 * fields and variables from the root element. It then maps each recognised platform element to a
 * platform-specific properties object through PlatformsXmlLoader. Assets and Platforms are left as
 * deferred LINQ queries over the parsed XML, so they are re-run on every enumeration and keep the
 * document reachable.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Common.CordovaPlugins
{
    public static class CordovaPluginXmlLoader
    {
        private const string IdAttributeName = "id";
        private const string VersionAttributeName = "version";
        private const string TargetAttributeName = "target";
        private const string NameElementName = "name";
        private const string AssetElementName = "asset";
        private const string DescriptionElementName = "description";
        private const string UrlElementName = "url";
        private const string RepoElementName = "repo";
        private const string PlatformElementName = "platform";
        private const string PreferenceElementName = "preference";
        private const string PreferenceNameAttributeName = "name";

        public static CordovaPlugin Load(string pluginXmlPath)
        {
            // The stream is disposed when Load returns; XDocument.Load has already read all of it,
            // so the returned plugin does not depend on the open file.
            using (var stream = File.OpenRead(pluginXmlPath))
            {
                return Load(stream);
            }
        }

        public static CordovaPlugin Load(Stream stream)
        {
            return Load(XDocument.Load(stream));
        }

        public static CordovaPlugin Parse(string text)
        {
            return Load(XDocument.Parse(text));
        }

        public static CordovaPlugin Load(XDocument xml)
        {
            var element = xml.Root;
            var version = element.GetAttributeValueOrEmpty(VersionAttributeName);

            // Variables holds the names of the preference elements directly under the root plus
            // those under each platform element, with exact-match duplicates removed and the
            // result passed through Sort. For example, root "API_KEY" plus android "API_KEY" and
            // "APP_ID" yields one "API_KEY" and one "APP_ID".
            var preferences = element
                .GetElements(PreferenceElementName)
                .Concat(
                    element.GetElements(PlatformElementName).
                    SelectMany(platform => platform.GetElements(PreferenceElementName))
                )
                .Select(t => t.GetAttributeValueOrEmpty(PreferenceNameAttributeName)).Distinct().Sort().ToArray();

            var url = element.GetElementValueOrEmpty(UrlElementName);
            // The repo element is used only when the url lookup yields null or empty; a url
            // holding only whitespace is kept as is.
            if (string.IsNullOrEmpty(url))
            {
                url = element.GetElementValueOrEmpty(RepoElementName);
            }

            var cordovaPlugin = new CordovaPlugin()
                                    {
                                        Identifier = element.GetAttributeValueOrEmpty(IdAttributeName),
                                        Version = version,
                                        Name = element.GetElementValueOrEmpty(NameElementName),
                                        Assets = element
                                                    .GetDescendents(AssetElementName)
                                                    .Select(t => t.GetAttributeValueOrEmpty(TargetAttributeName)),
                                        Description = element.GetElementValueOrEmpty(DescriptionElementName).Trim(),
                                        Url = url,
                                        Variables = preferences,
                                    };

            // Platform names are parsed into DevicePlatform ignoring case, and names that do not
            // parse are dropped by the HasValue filter. The rest are ordered by upper-cased name,
            // so "ios" and "Android" come out as Android, then iOS. Each kept element goes to
            // GetSpecificProperties.
            cordovaPlugin.Platforms = element
                                    .GetElements(PlatformElementName)
                                    .Select(platformElement => new
                                    {
                                            platformElement,
                                            devicePlatformName = platformElement.GetAttributeValueOrEmpty("name")
                                    })
                                    .Select(e => new
                                    {
                                            e,
                                            devicePlatform = EnumHelper.Parse<DevicePlatform>(e.devicePlatformName, true)
                                    })
                                    .Where(e => e.devicePlatform.HasValue)
                                    .OrderBy(e => e.e.devicePlatformName.ToUpperInvariant())
                                    .Select(e => GetSpecificProperties(e.devicePlatform.Value, e.e.platformElement));

            return cordovaPlugin;
        }

        /// <summary>
        /// Dispatches to the PlatformsXmlLoader method for iOS, Android or WP8. Any other parsed
        /// DevicePlatform value yields null, which then shows up as a null entry in Platforms.
        /// </summary>
        private static PlatformSpecificPropertiesBase GetSpecificProperties(DevicePlatform platformType, XElement element)
        {
            switch (platformType)
            {
                case DevicePlatform.iOS:
                    return PlatformsXmlLoader.LoadiOSSpecificProperties(element);
                case DevicePlatform.Android:
                    return PlatformsXmlLoader.LoadAndroidSpecificProperties(element);
                case DevicePlatform.WP8:
                    return PlatformsXmlLoader.LoadWP8SpecificProperties(element);
                default:
                    return null;
            }
        }
    }
}
