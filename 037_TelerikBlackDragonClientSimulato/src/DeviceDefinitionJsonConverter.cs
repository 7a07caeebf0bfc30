/*
 * Lets Json.NET read ISimulatorDeviceDefinition values: each is first read as plain definition
 * data, then built into a concrete definition by the factory, which returns null when creation
 * fails. Writing defers to the serializer.
 */
using System;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Simulator
{
    public class DeviceDefinitionJsonConverter : JsonConverter
    {
        private readonly SimulatorDeviceDefinitionFactory factory;

        public DeviceDefinitionJsonConverter(SimulatorDeviceDefinitionFactory factory)
        {
            this.factory = factory;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var dto = serializer.Deserialize<SimulatorDeviceDefinitionData>(reader);
            return this.factory.CreateDeviceDefinition(dto);
        }

        public override bool CanConvert(Type objectType)
        {
            // Exact type match only, so a property typed as a concrete definition class is not
            // handled here.
            return objectType == typeof(ISimulatorDeviceDefinition);
        }
    }
}
