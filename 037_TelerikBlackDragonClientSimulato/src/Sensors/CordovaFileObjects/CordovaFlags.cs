/*
 * Holds the create and exclusive options of an entry request, set either directly or from a JSON
 * options object.
 */
using Newtonsoft.Json.Linq;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    internal class CordovaFlags
    {
        public bool Create;

        public bool Exclusive;

        public CordovaFlags(bool create, bool exclusive)
        {
            this.Create = create;
            this.Exclusive = exclusive;
        }

        /// <summary>
        /// Only the exact lowercase keys "create" and "exclusive" are read, and other keys are
        /// ignored. A null or empty object, or a missing key, leaves the flag false.
        /// </summary>
        public CordovaFlags(JObject options)
        {
            if (options != null && options.Count > 0)
            {
                foreach (var setting in options)
                {
                    switch (setting.Key)
                    {
                        case "create":
                            this.Create = setting.Value.ToObject<bool>();
                            break;
                        case "exclusive":
                            this.Exclusive = setting.Value.ToObject<bool>();
                            break;
                    }
                }
            }
        }
    }
}
