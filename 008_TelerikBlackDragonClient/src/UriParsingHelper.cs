using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Telerik.BlackDragon.Client
{
    public static class UriParsingHelper
    {
        public static string GetQuery(Uri uri)
        {
            return EnsureAbsolute(uri).Query;
        }

        public static string GetAbsolutePath(Uri uri)
        {
            return EnsureAbsolute(uri).AbsolutePath;
        }

        public static UriQuery ParseQuery(Uri uri)
        {
            var originalQuery = UriParsingHelper.GetQuery(uri);
            return new UriQuery(originalQuery);
        }

        private static Uri EnsureAbsolute(Uri uri)
        {
            if (uri != null && uri.IsAbsoluteUri)
            {
                return uri;
            }
            else if (uri != null && !uri.OriginalString.StartsWith("/", StringComparison.Ordinal))
            {
                return new Uri("http://localhost/" + uri, UriKind.Absolute);
            }

            return new Uri("http://localhost" + uri, UriKind.Absolute);
        }
    }

    public class UriQuery : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();

        public UriQuery() { }

        public UriQuery(string query)
        {
            if (query != null)
            {
                int queryLength = query.Length;
                //Skip the first character if it is '?'
                int start = ((queryLength > 0) && (query[0] == '?')) ? 1 : 0;

                // Each pass reads one '&'-separated segment; the first '=' splits key from value,
                // and later ones stay in the value. For "?a=1&b&c=x=y" this yields (a, 1), (null,
                // b) and (c, x=y).
                for (int index = start; index < queryLength; index++)
                {
                    int startIndex = index;
                    int equalsIndex = -1;
                    char ch;
                    while (index < queryLength)
                    {
                        ch = query[index];
                        if (ch == '=')
                        {
                            if (equalsIndex < 0)
                            {
                                equalsIndex = index;
                            }
                        }
                        else if (ch == '&')
                        {
                            break;
                        }
                        index++;
                    }
                    string key = null;
                    string value = null;
                    if (equalsIndex >= 0)
                    {
                        key = query.Substring(startIndex, equalsIndex - startIndex);
                        // index is now at the '&' or the end, so the value runs from just after
                        // '=' up to it.
                        value = query.Substring(equalsIndex + 1, (index - equalsIndex) - 1);
                    }
                    else
                    {
                        value = query.Substring(startIndex, index - startIndex);
                    }
                    // Both parts are unescaped with Uri.UnescapeDataString, which leaves '+' as
                    // is.
                    this.Add((key != null) ? Uri.UnescapeDataString(key) : null, Uri.UnescapeDataString(value));
                    // A final '&' ends the loop without another pass, so its empty segment is
                    // added here; "a=1&" gives (a, 1) and (null, "").
                    if ((index == (queryLength - 1)) && (query[index] == '&'))
                    {
                        this.Add(null, string.Empty);
                    }
                }
            }
        }

        /// <summary>Returns any [KEY, VALUE] pair that matches specified key.</summary>
        /// <returns>Value that matches specified key if found; otherwise null.</returns>
        /// <param name="key">The key to look up.</param>
        public string this[string key]
        {
            get
            {
                // The first match wins for repeated keys; comparison is ordinal and
                // case-sensitive, and a null key matches the first keyless entry.
                foreach (KeyValuePair<string, string> current in this.entries)
                {
                    if (string.Compare(current.Key, key, StringComparison.Ordinal) == 0)
                    {
                        return current.Value;
                    }
                }
                return null;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return this.entries.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void Add(string key, string value)
        {
            this.entries.Add(new KeyValuePair<string, string>(key, value));
        }

        /// <summary>
        /// No entries give an empty string; otherwise the result is '?' plus escaped entries joined
        /// by '&amp;', with keyless entries written as their value alone. Values added through Add
        /// must not be null, since EscapeDataString throws on null.
        /// </summary>
        public override string ToString()
        {
            StringBuilder buffer = new StringBuilder();
            if (this.entries.Count > 0)
            {
                buffer.Append('?');
                bool firstSeparator = true;
                foreach (KeyValuePair<string, string> current in this.entries)
                {
                    if (!firstSeparator)
                    {
                        buffer.Append('&');
                    }
                    else
                    {
                        firstSeparator = false;
                    }

                    if (current.Key != null)
                    {
                        buffer.Append(Uri.EscapeDataString(current.Key));
                        buffer.Append('=');
                    }
                    buffer.Append(Uri.EscapeDataString(current.Value));
                }
            }
            return buffer.ToString();
        }
    }
}
