/*
 * Converts one plugin.xml file element into one of three typed file records, chosen by LoadFile's
 * type argument. A static map ties each supported exact type to its loader function, so
 * PlatformsXmlLoader can load every element kind through one generic call. Each loader copies
 * attribute values into properties; only the framework loader also parses a flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Common.CordovaPlugins
{
    public static class PlatformFilesXmlLoader
    {
        private const string SrcAttributeName = "src";
        private const string TargetAttributeName = "target";
        private const string ParentAttributeName = "parent";
        private const string CustomAttributeName = "custom";
        private const string TargetDirAttributeName = "target-dir";

        /// <summary>
        /// Keys are exact types: asking for a base or derived type that is not listed here finds no
        /// entry, and LoadFile throws.
        /// </summary>
        private static readonly Dictionary<Type, Func<XElement, object>> sourceFileTypesMap = new Dictionary<Type, Func<XElement, object>>()
                                                                                                    {
                                                                                                        { typeof (FrameworkSourceFile), LoadFrameworkSourceFile },
                                                                                                        { typeof (PlatformConfigFile), LoadPlatformConfigFile },
                                                                                                        { typeof (PlatformSourceFile), LoadPlatformSourceFile },
                                                                                                    };

        private static FrameworkSourceFile LoadFrameworkSourceFile(XElement element)
        {
            var source = new FrameworkSourceFile()
                             {
                                File = element.GetAttributeValueOrEmpty(SrcAttributeName),
                                Package = element.GetAttributeValueOrEmpty(TargetDirAttributeName)
                             };

            var parsedCustom = false;
            // custom="true" in any letter case sets IsCustom. A missing, empty or other value
            // leaves it false, because a failed TryParse sets parsedCustom to false.
            bool.TryParse(element.GetAttributeValueOrEmpty(CustomAttributeName), out parsedCustom);

            source.IsCustom = parsedCustom;

            return source;
        }

        private static PlatformConfigFile LoadPlatformConfigFile(XElement element)
        {
            return new PlatformConfigFile()
                       {
                           AppendInnerXml = element.HasElements ? string.Concat(element.Nodes()) : string.Empty,
                           TargetFile = element.GetAttributeValueOrEmpty(TargetAttributeName),
                           XPath = element.GetAttributeValueOrEmpty(ParentAttributeName)
                       };
        }

        private static PlatformSourceFile LoadPlatformSourceFile(XElement element)
        {
            return new PlatformSourceFile()
                       {
                            File = element.GetAttributeValueOrEmpty(SrcAttributeName),
                            Package = element.GetAttributeValueOrEmpty(TargetDirAttributeName),
                       };
        }

        /// <summary>
        /// Lookup is by typeof(T), so the object returned by the chosen loader always fits the cast
        /// to T. Any type not in the map throws ArgumentOutOfRangeException.
        /// </summary>
        public static T LoadFile<T>(XElement element)
        {
            Func<XElement, object> converter;
            if (sourceFileTypesMap.TryGetValue(typeof(T), out converter))
            {
                return (T)converter(element);
            }
            throw new ArgumentOutOfRangeException("Invalid source file type for cordova plugin configuarion.");
        }
    }
}
