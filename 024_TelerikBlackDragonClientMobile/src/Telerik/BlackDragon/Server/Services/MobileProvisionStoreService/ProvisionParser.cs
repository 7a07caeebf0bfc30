/*
 * Turns the raw bytes of an iOS provisioning profile into a ProvisionData object. TryParse finds
 * the XML property list embedded in the bytes and loads it. It then fills one ProvisionData
 * through a fixed sequence of steps, each reading part of the root dictionary. The order matters:
 * the entitlements step sets the provision type from the debug flag, and the devices step then
 * refines that type to AdHoc or Enterprise. If the property list cannot be found or loaded, the
 * result is false with a null output.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CE.iPhone.PList;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Server.Services.MobileProvisionStoreService
{
    /// <summary>
    /// Implements the iOS provision parsing logic.
    /// </summary>
    internal static partial class ProvisionParser
    {
        /// <summary>
        /// Returns false with provisionData null only when the property list cannot be extracted or
        /// loaded; the parse steps run outside any try block, so an exception they throw reaches
        /// the caller.
        /// </summary>
        internal static bool TryParse(byte[] provisionBytes, out ProvisionData provisionData)
        {
            provisionData = null;
            PListDict rootDict;
            if (TryParsePlist(provisionBytes, out rootDict))
            {
                var provision = new ProvisionData();
                ParseBasicInfo(rootDict, provision);
                // ParseEntitlements reads provision.ApplicationIdentifierPrefix, so that prefix
                // has to be set before this call; it also sets the provision type that
                // ParseDevices refines next.
                ParseEntitlements(rootDict, provision);
                ParseDevices(rootDict, provision);
                ParseCertificate(rootDict, provision);

                provisionData = provision;
                return true;
            }

            return false;
        }

        internal static bool TryParsePlist(byte[] provisionData, out PListDict rootDict)
        {
            rootDict = null;
            var plistRepresentation = string.Empty;
            if (!TryExtractPlistFromProvision(provisionData, out plistRepresentation))
            {
                return false;
            }

            // The extracted text is re-encoded as ASCII so the plist library can load it from a
            // stream; a load error of any kind becomes a false result.
            using (var plistStream = new MemoryStream(Encoding.ASCII.GetBytes(plistRepresentation)))
            {
                PListRoot root = null;
                try
                {
                    root = PListRoot.Load(plistStream);
                }
                catch (Exception)
                {
                    return false;
                }

                // A root that is not a dictionary leaves rootDict null, which makes the method
                // return false.
                rootDict = root.Root as PListDict;

            }

            return rootDict != null;
        }

        private static bool TryExtractPlistFromProvision(byte[] provisionData, out string plistRepresentation)
        {
            plistRepresentation = string.Empty;

            // ASCII decoding maps each byte to one character, so string positions match byte
            // offsets in the surrounding binary data; non-ASCII bytes become '?' without
            // disturbing the tag search.
            var provisionString = Encoding.ASCII.GetString(provisionData);
            var startPlistPosition = provisionString.IndexOf("<plist");
            // Adding 8, the length of the closing tag, keeps that tag in the extract: '<plist' at
            // 100 and '</plist>' at 500 give a 408-character substring covering positions 100 to
            // 507.
            var endPlistPosition = provisionString.IndexOf("</plist>") + 8;
            if (startPlistPosition >= 0 && endPlistPosition >= 0 && endPlistPosition - startPlistPosition >= 0)
            {
                plistRepresentation = provisionString.Substring(startPlistPosition, endPlistPosition - startPlistPosition);
                return true;
            }

            return false;
        }

        private static void ParseEntitlements(PListDict rootDict, ProvisionData provision)
        {
            var entitlementsDict = rootDict["Entitlements"] as PListDict;

            var applicationId = (string)(entitlementsDict["application-identifier"] as PListString);
            // Strips the team prefix and its separating dot: with identifier
            // 'ABCDE12345.com.example.app' and a 10-character prefix, Substring(11) leaves
            // 'com.example.app'.
            provision.ApplicationIdentifier = applicationId.Substring(provision.ApplicationIdentifierPrefix.Length + 1);

            var allowDebug = entitlementsDict["get-task-allow"] as PListBool;
            // Debugging allowed means Development; otherwise the profile starts as AppStore, and
            // ParseDevices may later change it to AdHoc or Enterprise.
            if (allowDebug.Value)
            {
                provision.ProvisionType = ProvisionType.Development;
            }
            else
            {
                provision.ProvisionType = ProvisionType.AppStore;
            }

            IPListElement appGroups;
            if (entitlementsDict.TryGetValue("com.apple.security.application-groups", out appGroups))
            {
                // Select is not materialized here, so the groups are read again from the plist
                // array each time ApplicationGroups is enumerated.
                provision.ApplicationGroups = ((PListArray)appGroups).Select(group => ((PListString)group).Value);
            }
        }

        private static void ParseDevices(PListDict rootDict, ProvisionData provision)
        {
            IPListElement provisionedDevicesElement;

            PListArray provisionedDevicesArray = null;
            if (rootDict.TryGetValue("ProvisionedDevices", out provisionedDevicesElement))
            {
                provisionedDevicesArray = provisionedDevicesElement as PListArray;
            }

            // A distribution profile with a device list is AdHoc; without one it is Enterprise or
            // keeps AppStore. A development profile keeps its type.
            if (provisionedDevicesArray != null)
            {
                // Cast requires every entry to be a string element; any other element type throws
                // when ToArray runs.
                provision.ProvisionedDevices =
                    provisionedDevicesArray.Cast<PListString>().Select(s => s.Value).ToArray();
                if (provision.ProvisionType == ProvisionType.AppStore)
                {
                    provision.ProvisionType = ProvisionType.AdHoc;
                }
            }
            else if (IsEnterpriseProvision(rootDict))
            {
                provision.ProvisionType = ProvisionType.Enterprise;
            }
        }

        private static void ParseCertificate(PListDict rootDict, ProvisionData provision)
        {
            var certificates = rootDict["DeveloperCertificates"] as PListArray;
            // Each certificate's raw bytes are stored as Base64 text, one string per array entry,
            // in the original order.
            provision.Certificates = certificates.Cast<PListData>().Select(d => Convert.ToBase64String((byte[])d)).ToArray();
        }

        private static bool IsEnterpriseProvision(PListDict rootDict)
        {
            IPListElement provisionsAllDevicesElement;
            if (rootDict.TryGetValue("ProvisionsAllDevices", out provisionsAllDevicesElement))
            {
                var provisionsAllDevices = provisionsAllDevicesElement as PListBool;
                // Only a present boolean set to true counts; a missing key or a non-boolean value
                // gives false.
                return provisionsAllDevices != null && provisionsAllDevices.Value;
            }

            return false;
        }
    }
}
