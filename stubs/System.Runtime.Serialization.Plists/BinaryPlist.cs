// Stand-in for System.Runtime.Serialization.Plists: BinaryPlistReader/BinaryPlistWriter over plain .NET objects
// (dictionaries, arrays, strings, numbers, bools, byte arrays, dates), encoded by plist-cil.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Claunia.PropertyList;

namespace System.Runtime.Serialization.Plists
{
    /// <summary>
    /// Reads a binary plist into .NET objects: dictionaries become <see cref="IDictionary"/>, arrays
    /// <see cref="object"/>[], integers the smallest of short, int and long that holds them.
    /// </summary>
    public class BinaryPlistReader
    {
        public IDictionary ReadObject(Stream stream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            return (IDictionary)FromNative(BinaryPropertyListParser.Parse(buffer.ToArray()));
        }

        private static object FromNative(NSObject native)
        {
            switch (native)
            {
                case NSDictionary dict:
                    var result = new Dictionary<object, object>();
                    foreach (var pair in dict)
                    {
                        result[pair.Key] = FromNative(pair.Value);
                    }
                    return result;
                case NSArray array:
                    return array.Select(FromNative).ToArray();
                case NSString s:
                    return s.Content;
                case NSData d:
                    return d.Bytes;
                case NSDate t:
                    return t.Date;
                case NSNumber n:
                    switch (n.GetNSNumberType())
                    {
                        case NSNumber.BOOLEAN:
                            return n.ToBool();
                        case NSNumber.INTEGER:
                            var value = n.ToLong();
                            if (value >= short.MinValue && value <= short.MaxValue) return (short)value;
                            if (value >= int.MinValue && value <= int.MaxValue) return (int)value;
                            return value;
                        default:
                            return n.ToDouble();
                    }
            }
            throw new NotSupportedException("Unsupported plist object: " + native);
        }
    }

    /// <summary>
    /// Writes a dictionary of .NET objects as a binary plist.
    /// </summary>
    public class BinaryPlistWriter
    {
        public void WriteObject(Stream stream, IDictionary dictionary)
        {
            var bytes = BinaryPropertyListWriter.WriteToArray(ToNative(dictionary));
            stream.Write(bytes, 0, bytes.Length);
        }

        private static NSObject ToNative(object value)
        {
            switch (value)
            {
                case IDictionary dict:
                    var result = new NSDictionary();
                    foreach (DictionaryEntry entry in dict)
                    {
                        result.Add(Convert.ToString(entry.Key), ToNative(entry.Value));
                    }
                    return result;
                case string s:
                    return new NSString(s);
                case byte[] bytes:
                    return new NSData(bytes);
                case bool b:
                    return new NSNumber(b);
                case short _:
                case int _:
                case long _:
                    return new NSNumber(Convert.ToInt64(value));
                case float _:
                case double _:
                    return new NSNumber(Convert.ToDouble(value));
                case DateTime date:
                    return new NSDate(date);
                case IEnumerable items:
                    return new NSArray(items.Cast<object>().Select(ToNative).ToArray());
            }
            throw new NotSupportedException("Unsupported plist value: " + value);
        }
    }
}
