namespace Telerik.BlackDragon.Common
{
    using System;
    using System.Reflection;

    public static class UriExtensions
    {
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
