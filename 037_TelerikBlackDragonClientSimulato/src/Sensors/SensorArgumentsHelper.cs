using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    /// <summary>
    /// Holds logic for retrieving method arguments and converting to the desired type
    /// </summary>
    public static class SensorArgumentsHelper
    {
        /// <summary>
        /// Gets the argument by the given index and converts it to the given type
        /// </summary>
        /// <typeparam name="T">Type to convert the method argument to</typeparam>
        /// <param name="arguments">Js service arguments</param>
        /// <param name="argumentIndex">Index of the argument to retrieve</param>
        /// <returns>Argument by the given index and converted to the given type</returns>
        public static T GetArgument<T>(string arguments, int argumentIndex)
        {
            // The arguments must be a JSON array; any other JSON makes Parse throw.
            JArray argumentsArray = JArray.Parse(arguments);

            // An index that is out of range or negative gives default(T), for example null for
            // strings or 0 for long, instead of throwing.
            if (argumentsArray.Count > argumentIndex && argumentIndex >= 0)
            {
                JToken token = argumentsArray[argumentIndex];

                // A token that cannot be converted to T throws here.
                return token.Value<T>();
            }

            return default(T);
        }

        /// <summary>
        /// Parses the JSON and converts it to the corresponding MapObject with structure [Key: Caption, Value: Result]
        /// </summary>
        /// <param name="mapObject">The MapObject JSON</param>
        /// <returns>The JSON object for the MapObject</returns>
        public static IDictionary<string, string> ParseMapObject(JObject mapObject)
        {
            var mapObjectDictionary = new Dictionary<string, string>();

            if (mapObject != null)
            {
                // Each value is stored as its JSON text; when a key repeats, the last value wins.
                foreach (var mapObjectParam in mapObject)
                {
                    mapObjectDictionary[mapObjectParam.Key] = mapObjectParam.Value.ToString();
                }
            }

            // A null mapObject gives an empty dictionary, never null.
            return mapObjectDictionary;
        }
    }
}
