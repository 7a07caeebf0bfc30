/*
 * A content descriptor carrying one typed value; ToString formats it with Convert.ToString, which
 * yields an empty string when Value is null.
 */
using Newtonsoft.Json;
using System;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    internal class ValueDescriptor<TValue> : ContentDescriptor
    {
        [JsonProperty("value")]
        public TValue Value { get; set; }

        public override string ToString()
        {
            return Convert.ToString(Value);
        }
    }
}
