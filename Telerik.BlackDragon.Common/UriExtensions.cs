namespace Telerik.BlackDragon.Common
{
    using System;
    using System.Reflection;

    public static class UriExtensions
    {
        /// <summary>
        /// Appends a relative path to the URI with one slash between them; for example "http://host/res" and
        /// "icons/a.png" give "http://host/res/icons/a.png".
        /// </summary>
        public static Uri Append(this Uri uri, string relativePath)
        {
            return new Uri(uri.AbsoluteUri.TrimEnd('/') + "/" + relativePath.Replace('\\', '/').TrimStart('/'));
        }

        private const ulong PathNotCanonical = 0x10;

        private const ulong QueryNotCanonical = 0x20;

        /// <summary>
        /// Keeps escaped characters such as "%2F" in the path and query as they were given, where the runtime would
        /// otherwise unescape them when the request is sent. A runtime that keeps them anyway gets the URI unchanged.
        /// </summary>
        public static Uri ForceCanonical(this Uri uri)
        {
            // Reading PathAndQuery makes the URI parse itself, so the flags below are final.
            var pathAndQuery = uri.PathAndQuery;
            var flagsField = typeof(Uri).GetField("m_Flags", BindingFlags.Instance | BindingFlags.NonPublic);
            if (pathAndQuery != null && flagsField != null)
            {
                var flags = Convert.ToUInt64(flagsField.GetValue(uri)) & ~(PathNotCanonical | QueryNotCanonical);
                flagsField.SetValue(uri, flagsField.FieldType.IsEnum ? Enum.ToObject(flagsField.FieldType, flags) : flags);
            }

            return uri;
        }
    }
}
