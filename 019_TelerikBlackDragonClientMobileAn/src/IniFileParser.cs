/*
 * Reads an AVD config.ini into a dictionary of key/value pairs, skipping blank lines and lines
 * that start with ';' or '#' after trimming. Reading starts in ISO-8859-1. If, on this first pass,
 * avd.ini.encoding names a different encoding, the whole file is parsed again from the start with
 * that encoding. The second pass never switches again, so a file is read at most twice, and the
 * encoding key itself is never stored in the result.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;

    using Telerik.BlackDragon.Common;
    using Telerik.BlackDragon.Common.IO;

    internal static class IniFileParser
    {
        /// <summary>
        /// Keys may contain letters, digits, dot, underscore and hyphen. The value is everything
        /// after the first '=' and the spaces around it, so "hw.lcd.density = 420" gives the key
        /// hw.lcd.density and the value 420.
        /// </summary>
        private const string KeyValuePattern = @"^([a-zA-Z0-9._-]+)\s*=\s*(.*)$";
        private const string EncodingKey = "avd.ini.encoding";
        private static readonly Encoding defaultEncoding = Encoding.GetEncoding(28591); // ISO-8859-1
        private static readonly HashSet<char> commentInitiators = new HashSet<char>() { ';', '#' };
        private static readonly Regex regex = new Regex(KeyValuePattern, RegexOptions.Compiled);

        public static IDictionary<string, string> Parse(IFileContents content)
        {
            return IniFileParser.Parse(content, null);
        }

        private static Dictionary<string, string> Parse(IFileContents content, Encoding encoding)
        {
            Argument.MustNotBeNull(content, nameof(content));

            // Only a call made without an explicit encoding may switch encodings. The recursive
            // call passes one, which prevents any further restart.
            bool changeEncoding = false;
            if (encoding == null)
            {
                changeEncoding = true;
                encoding = defaultEncoding;
            }

            using (Stream fileStream = content.OpenRead())
            {
                using (StreamReader reader = new StreamReader(fileStream, encoding))
                {
                    var keyValueMap = new Dictionary<string, string>();
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine();
                        line = line.Trim();
                        if (IniFileParser.EmptyOrCommentedLine(line))
                        {
                            continue;
                        }

                        KeyValuePair<string, string> keyValuePair = IniFileParser.MatchIniPropertyKeyValue(line);
                        if (keyValuePair.Key.Equals(EncodingKey, System.StringComparison.Ordinal))
                        {
                            Encoding newEncoding;
                            if (ShouldParseWithDifferentEncoding(keyValuePair.Value, changeEncoding, encoding, out newEncoding))
                            {
                                // The restart opens the content a second time while this stream is
                                // still open, so IFileContents must allow repeated reads.
                                return Parse(content, newEncoding);
                            }
                            else
                            {
                                continue;
                            }
                        }

                        // Add throws ArgumentException if a key appears twice in the file.
                        keyValueMap.Add(keyValuePair.Key, keyValuePair.Value);
                    }

                    return keyValueMap;
                }
            }
        }

        private static bool EmptyOrCommentedLine(string line)
        {
            return line.Length == 0 || IniFileParser.commentInitiators.Contains(line[0]);
        }

        private static KeyValuePair<string, string> MatchIniPropertyKeyValue(string line)
        {
            var match = IniFileParser.regex.Match(line);
            if (match.Success)
            {
                var key = match.Groups[1].Value;
                var value = match.Groups[2].Value;
                return new KeyValuePair<string, string>(key, value);
            }

            // Any non-blank, non-comment line that fails the pattern aborts the whole parse; no
            // partial map is returned.
            throw new ConfigFileParseException(string.Format("Could not parse line: '{0}'\n", line));
        }

        private static bool ShouldParseWithDifferentEncoding(string propertyValue, bool changeEncoding, Encoding currentEncoding, out Encoding newEncoding)
        {
            newEncoding = null;
            if (changeEncoding)
            {
                // GetEncoding throws for an unknown encoding name, so an unrecognized
                // avd.ini.encoding value stops the parse.
                newEncoding = Encoding.GetEncoding(propertyValue);
                // When the named encoding equals the current one, parsing continues on this pass
                // and only the encoding key is skipped.
                return newEncoding != null && !newEncoding.Equals(currentEncoding);
            }

            return false;
        }
    }
}
