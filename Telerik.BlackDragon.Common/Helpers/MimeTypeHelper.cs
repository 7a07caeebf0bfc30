namespace Telerik.BlackDragon.Common.Helpers
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The content type of a file by its extension, given with or without the dot and in any case;
    /// "application/octet-stream" for an extension not listed.
    /// </summary>
    public static class MimeTypeHelper
    {
        private const string DefaultMimeType = "application/octet-stream";

        /// <summary>
        /// The lookup ignores case, and the table never changes after this initializer.
        /// </summary>
        private static readonly IDictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "htm", "text/html" },
            { "html", "text/html" },
            { "css", "text/css" },
            { "js", "application/javascript" },
            { "json", "application/json" },
            { "map", "application/json" },
            { "xml", "text/xml" },
            { "txt", "text/plain" },
            { "png", "image/png" },
            { "jpg", "image/jpeg" },
            { "jpeg", "image/jpeg" },
            { "gif", "image/gif" },
            { "bmp", "image/bmp" },
            { "ico", "image/x-icon" },
            { "svg", "image/svg+xml" },
            { "webp", "image/webp" },
            { "woff", "font/woff" },
            { "woff2", "font/woff2" },
            { "ttf", "font/ttf" },
            { "otf", "font/otf" },
            { "eot", "application/vnd.ms-fontobject" },
            { "mp3", "audio/mpeg" },
            { "wav", "audio/wav" },
            { "ogg", "audio/ogg" },
            { "mp4", "video/mp4" },
            { "webm", "video/webm" },
            { "pdf", "application/pdf" },
            { "zip", "application/zip" },
        };

        public static string GetMimeType(string extension)
        {
            string mimeType;
            // TrimStart removes every leading dot, so ".PNG" gives "image/png"; only the last
            // extension counts, so "tar.gz" and null both give the default.
            return extension != null && MimeTypes.TryGetValue(extension.TrimStart('.'), out mimeType) ? mimeType : DefaultMimeType;
        }
    }
}
