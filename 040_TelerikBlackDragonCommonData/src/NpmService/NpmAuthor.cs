/*
 * Reads the npm author field, which may be a JSON object with name and email or a single string
 * such as "Some Name <box> (site)". An object is populated through the JsonProperty names, and any
 * other value is turned into text and split with two regular expressions. CanWrite is false and
 * WriteJson throws, so the converter only reads.
 */
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telerik.BlackDragon.Common.Data.NpmService
{
    [JsonConverter(typeof(NpmAuthorConverter))]
    public class NpmAuthor
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
    }

    internal class NpmAuthorConverter : JsonConverter
    {
        /// <summary>
        /// Name is everything before the first comma, semicolon, parenthesis or angle bracket, so
        /// "Some Name &lt;box&gt;" gives "Some Name".
        /// </summary>
        private const string NameRegex = @"^([^,;\(\)\<\>]*)";
        /// <summary>
        /// Email is the text inside the first angle brackets, matched only when no comma or
        /// semicolon comes before the opening bracket.
        /// </summary>
        private const string EmailRegex = @"^[^,;]*\<(.*?)\>";

        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override bool CanConvert(Type type)
        {
            return typeof(NpmAuthor).IsAssignableFrom(type);
        }

        public override object ReadJson(JsonReader reader, Type type, object value, JsonSerializer serializer)
        {
            // Reading without a target type yields a JToken for objects and a plain value for
            // strings, which selects the branch below.
            object data = serializer.Deserialize(reader);
            var token = data as JToken;
            if (token != null)
            {
                return ReadJson(serializer, token);
            }

            string text = Convert.ToString(data);
            return ParseText(text);
        }

        private static object ReadJson(JsonSerializer serializer, JToken token)
        {
            var instance = new NpmAuthor();
            using (var reader = new JTokenReader(token))
            {
                serializer.Populate(reader, instance);
            }

            return instance;
        }

        private static object ParseText(string text)
        {
            return new NpmAuthor
            {
                Name = GetMatch(text, NameRegex),
                Email = GetMatch(text, EmailRegex),
            };
        }

        private static string GetMatch(string text, string pattern)
        {
            var match = Regex.Match(text, pattern);
            if (match.Success && match.Groups.Count > 1)
            {
                var group = match.Groups[1];
                // Surrounding spaces are trimmed, so the space before "<" does not end up in the
                // name.
                return group.Value.Trim();
            }

            // No match gives an empty string rather than null.
            return string.Empty;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
