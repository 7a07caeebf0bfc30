/*
 * Builds platform-specific property objects from one platform element of plugin.xml, choosing for
 * each platform which file element kinds to read. Every collection comes from LoadFiles, which
 * converts each matching element through PlatformFilesXmlLoader.LoadFile. Android reads only
 * config and source files; iOS adds framework, resource and header files, and WP8 adds framework
 * files.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Common.CordovaPlugins
{
    public static class PlatformsXmlLoader
    {
        private const string SourceFileElementName = "source-file";
        private const string FrameworkFileElementName = "framework";
        private const string ResourceFileElementName = "resource-file";
        private const string HeaderFileElementName = "header-file";
        private const string ConfigFileElementName = "config-file";

        public static iOSSpecificProperties LoadiOSSpecificProperties(XElement element)
        {
            // Resource and header files reuse PlatformSourceFile, so only their src and target-dir
            // are kept; framework elements also record the custom flag.
            return new iOSSpecificProperties()
                            {
                                ConfigFiles = LoadFiles<PlatformConfigFile>(ConfigFileElementName, element),
                                SourceFiles = LoadFiles<PlatformSourceFile>(SourceFileElementName, element),
                                FrameworkFiles = LoadFiles<FrameworkSourceFile>(FrameworkFileElementName, element),
                                Resources = LoadFiles<PlatformSourceFile>(ResourceFileElementName, element),
                                HeaderFiles = LoadFiles<PlatformSourceFile>(HeaderFileElementName, element),
                            };
        }

        public static AndroidSpecificProperties LoadAndroidSpecificProperties(XElement element)
        {
            return new AndroidSpecificProperties()
                            {
                                ConfigFiles = LoadFiles<PlatformConfigFile>(ConfigFileElementName, element),
                                SourceFiles = LoadFiles<PlatformSourceFile>(SourceFileElementName, element),
                            };
        }

        public static WP8SpecificProperties LoadWP8SpecificProperties(XElement element)
        {
            return new WP8SpecificProperties()
                            {
                                ConfigFiles = LoadFiles<PlatformConfigFile>(ConfigFileElementName, element),
                                SourceFiles = LoadFiles<PlatformSourceFile>(SourceFileElementName, element),
                                FrameworkFiles = LoadFiles<FrameworkSourceFile>(FrameworkFileElementName, element),
                            };
        }

        /// <summary>
        /// Nothing is read until the result is enumerated, and each enumeration repeats the search
        /// and creates new record objects. The search starts from the given platform element.
        /// </summary>
        internal static IEnumerable<T> LoadFiles<T>(string localName, XElement element)
        {
            return element.GetDescendents(localName).Select(e => PlatformFilesXmlLoader.LoadFile<T>(e));
        }
    }
}
