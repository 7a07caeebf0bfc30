// Stand-in for CE.iPhone.PList: loading and saving a whole plist, handed on to plist-cil (Claunia.PropertyList).
using System;
using System.IO;
using System.Linq;
using System.Text;
using Claunia.PropertyList;

namespace CE.iPhone.PList
{
    /// <summary>
    /// A whole plist document: its root element and the format it was read in or is written in.
    /// </summary>
    public class PListRoot
    {
        public IPListElement Root { get; set; }

        public PListFormat Format { get; set; }

        /// <summary>
        /// Reads an XML or binary plist from the rest of the stream; the format is taken from its first bytes.
        /// </summary>
        public static PListRoot Load(Stream stream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            var bytes = buffer.ToArray();
            var isBinary = bytes.Length >= 6 && Encoding.ASCII.GetString(bytes, 0, 6) == "bplist";

            return new PListRoot
            {
                Root = FromNative(PropertyListParser.Parse(bytes)),
                Format = isBinary ? PListFormat.Binary : PListFormat.Xml
            };
        }

        public void Save(Stream stream)
        {
            this.Save(stream, this.Format);
        }

        public void Save(Stream stream, PListFormat format)
        {
            var native = ToNative(this.Root);
            byte[] bytes = format == PListFormat.Binary
                ? BinaryPropertyListWriter.WriteToArray(native)
                : new UTF8Encoding(false).GetBytes(native.ToXmlPropertyList());
            stream.Write(bytes, 0, bytes.Length);
        }

        internal static NSObject ToNative(IPListElement element)
        {
            if (element is PListDict dict)
            {
                var result = new NSDictionary();
                foreach (var pair in dict)
                {
                    result.Add(pair.Key, ToNative(pair.Value));
                }
                return result;
            }
            if (element is PListArray array)
            {
                return new NSArray(array.Select(ToNative).ToArray());
            }
            if (element is PListString s) return new NSString(s.Value ?? string.Empty);
            if (element is PListInteger i) return new NSNumber(i.Value);
            if (element is PListReal r) return new NSNumber(r.Value);
            if (element is PListBool b) return new NSNumber(b.Value);
            if (element is PListData d) return new NSData(d.Value ?? new byte[0]);
            if (element is PListDate t) return new NSDate(t.Value);
            throw new NotSupportedException("Unsupported plist element: " + element);
        }

        internal static IPListElement FromNative(NSObject native)
        {
            switch (native)
            {
                case NSDictionary dict:
                    var result = new PListDict();
                    foreach (var pair in dict)
                    {
                        result.Add(pair.Key, FromNative(pair.Value));
                    }
                    return result;
                case NSArray array:
                    var list = new PListArray();
                    list.AddRange(array.Select(FromNative));
                    return list;
                case NSString s:
                    return new PListString(s.Content);
                case NSNumber n:
                    switch (n.GetNSNumberType())
                    {
                        case NSNumber.BOOLEAN: return new PListBool(n.ToBool());
                        case NSNumber.INTEGER: return new PListInteger(n.ToLong());
                        default: return new PListReal(n.ToDouble());
                    }
                case NSData d:
                    return new PListData(d.Bytes);
                case NSDate t:
                    return new PListDate(t.Date);
                case UID u:
                    return new PListData(u.Bytes);
            }
            throw new NotSupportedException("Unsupported plist object: " + native);
        }
    }
}
