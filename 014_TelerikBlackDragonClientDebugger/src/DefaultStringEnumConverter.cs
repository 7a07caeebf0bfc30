/*
 * Reads enum values the way StringEnumConverter does, but returns a fixed fallback value instead
 * of throwing when reading fails.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using Newtonsoft.Json;
    using System;

    public class DefaultStringEnumConverter : Newtonsoft.Json.Converters.StringEnumConverter
    {
        private readonly object defaultValue;

        public DefaultStringEnumConverter(object defaultValue)
        {
            this.defaultValue = defaultValue;
        }
        
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        { 
            try
            {
                return base.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch
            {
                // Any exception from the base reader yields the fallback, not only an unknown
                // name. The fallback is not checked against objectType.
                return this.defaultValue;
            }
        }
    }
}
