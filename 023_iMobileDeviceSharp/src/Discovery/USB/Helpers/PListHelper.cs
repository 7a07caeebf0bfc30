/*
 * Builds and parses the plist dictionaries exchanged with the muxer: a request template with fixed
 * client identification and the message type's name, and a decoder from raw payload bytes.
 */
using CE.iPhone.PList;
using iMobileDeviceSharp.Discovery.USB.Protocol;
using System.IO;

namespace iMobileDeviceSharp.Discovery.USB.Helpers
{
    internal static class PListHelper
    {
        internal static PListDict BuildMessageTemplate(MessageType messageType)
        {
            var dictionary = new PListDict();

            dictionary.Add("BundleID", new PListString("com.telerik.Ice"));
            dictionary.Add("ClientVersionString", new PListString("1.0"));
            // ToString yields the enum member name, so Listen is sent as "Listen".
            dictionary.Add("MessageType", new PListString(messageType.ToString()));
            dictionary.Add("ProgName", new PListString("Ice"));

            return dictionary;
        }

        internal static PListDict DeserializeDictionary(byte[] buffer)
        {
            using (var stream = new MemoryStream(buffer))
            {
                var dictionary = PListRoot.Load(stream);

                // The as-cast gives null instead of throwing when the root is not a dictionary.
                return dictionary.Root as PListDict;
            }
        }
    }
}
