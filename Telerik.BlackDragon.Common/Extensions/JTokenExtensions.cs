namespace Telerik.BlackDragon.Common.Extensions
{
    using Newtonsoft.Json.Linq;

    public static class JTokenExtensions
    {
        /// <summary>
        /// A copy of the object with the properties of the other object that it lacks, at every depth; its own values
        /// win. For example {"a":1} extended with {"a":2,"b":3} gives {"a":1,"b":3}. A token that is no object is
        /// returned as it is.
        /// </summary>
        public static JToken Extend(this JToken token, JToken other)
        {
            var result = token.DeepClone() as JObject;
            var otherObject = other as JObject;
            if (result == null || otherObject == null)
            {
                return result ?? token;
            }

            foreach (var property in otherObject.Properties())
            {
                var existing = result[property.Name];
                if (existing == null)
                {
                    result[property.Name] = property.Value.DeepClone();
                }
                else if (existing is JObject && property.Value is JObject)
                {
                    result[property.Name] = existing.Extend(property.Value);
                }
            }

            return result;
        }
    }
}
