/*
 * Declares the JSON shapes of debugger requests, responses, events and value descriptors, plus the
 * read-only converters that turn replies into their most specific class. ObjectConverter buffers
 * the JSON into a token, fills the base class from it, then lets a subclass's ConvertCore inspect
 * a discriminating enum. TryGetType reads the ObjectTypeAttribute on that enum member, and the
 * token is deserialized again as the type it names. LookupConverter flattens a handle-keyed object
 * map into LookupResponse.Objects, which LookupExtensions searches by handle.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    internal class AfterCompileEvent
    {
        [JsonProperty("script")]
        public ScriptDescriptor Script { get; set; }
    }

    internal class BacktraceRequest
    {
        [JsonProperty("fromFrame")]
        public int FromFrame { get; set; }

        [JsonProperty("toFrame")]
        public int ToFrame { get; set; }

        [JsonProperty("bottom")]
        public bool IsBottom { get; set; }
    }

    internal class BacktraceResponse
    {
        [JsonProperty("fromFrame")]
        public int FromFrame { get; set; }

        [JsonProperty("toFrame")]
        public int ToFrame { get; set; }

        [JsonProperty("totalFrames")]
        public int TotalFrames { get; set; }

        [JsonProperty("frames")]
        public IEnumerable<FrameDescriptor> Frames { get; set; }
    }

    internal class BreakpointBreakEvent
    {
        [JsonProperty("sourceLine")]
        public int SourceLine { get; set; }

        [JsonProperty("sourceColumn")]
        public int SourceColumn { get; set; }

        [JsonProperty("script")]
        public ScriptDescriptor Script { get; set; }

        [JsonProperty("breakpoints")]
        public IEnumerable<int> Breakpoints { get; set; }
    }

    /// <summary>
    /// Base for deserialize-only converters. Because CanWrite is false, Json.NET does not use these
    /// converters when writing, so WriteJson is never reached through normal serialization.
    /// </summary>
    internal abstract class ReaderConverter<TObject> : JsonConverter
    {
        /// <summary>
        ///     Gets a value indicating whether this JsonConverter can read JSON.
        /// </summary>
        /// <value><c>true</c> if this JsonConverter can read JSON; otherwise, <c>false</c>.</value>
        public override bool CanRead { get { return true; } }

        /// <summary>
        ///     Gets a value indicating whether this JsonConverter can write JSON.
        /// </summary>
        /// <value><c>true</c> if this JsonConverter can write JSON; otherwise, <c>false</c>.</value>
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type type)
        {
            // Subclasses also match, so ReaderConverter<ContentDescriptor> claims FrameDescriptor
            // and FunctionDescriptor as well.
            return typeof(TObject).IsAssignableFrom(type);
        }

        /// <summary>
        ///     Writes the JSON representation of the object.
        /// </summary>
        /// <param name="writer">The <see cref="T:Newtonsoft.Json.JsonWriter" /> to write to.</param>
        /// <param name="value">The value.</param>
        /// <param name="serializer">The calling serializer.</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }

    internal abstract class ObjectConverter<TObject> : ReaderConverter<TObject>
    {
        public override object ReadJson(JsonReader reader, Type type, object value, JsonSerializer serializer)
        {
            // Activator.CreateInstance needs a public parameterless constructor on the requested
            // type.
            TObject @object = (TObject)Activator.CreateInstance(type);
            // Buffering into a JToken lets the same JSON be read twice: once here for the base
            // fields, and again in ConvertCore as the specific type.
            JToken token = serializer.Deserialize<JToken>(reader);
            JsonReader jsonReader = new JTokenReader(token);
            // Populate fills the already-created instance from a fresh reader over the buffered
            // token.
            serializer.Populate(jsonReader, @object);
            // Only the exact base type is refined. When a subclass is requested, the populated
            // object is returned without ConvertCore, so re-reading the token as a subclass cannot
            // loop back into dispatch.
            if (type == typeof(TObject))
            {
                return ConvertCore(@object, token);
            }
            return @object;
        }

        /// <summary>
        /// Gets the populated base object and the buffered token. It returns either the token
        /// re-read as a more specific type or the base object unchanged.
        /// </summary>
        protected abstract object ConvertCore(TObject value, JToken token);

        /// <summary>
        /// Finds the enum member named by the value and returns the Type from its
        /// ObjectTypeAttribute. With no such attribute it returns false and a null type.
        /// </summary>
        protected static bool TryGetType<TEnum>(TEnum value, out Type type)
        {
            Type typeFromHandle = typeof(TEnum);
            string name = Enum.GetName(typeFromHandle, value);
            MemberInfo member = typeFromHandle.GetMember(name).FirstOrDefault();
            if (member != null)
            {
                // Only attributes declared directly on the member are considered.
                ObjectTypeAttribute objectTypeAttribute = member.GetCustomAttributes(false).OfType<ObjectTypeAttribute>().FirstOrDefault();
                if (objectTypeAttribute != null)
                {
                    type = objectTypeAttribute.Type;
                    return true;
                }
            }
            type = null;
            return false;
        }
    }

    /// <summary>
    /// Base for every value that carries a handle. The class-level converter chooses the subclass
    /// from the "type" field.
    /// </summary>
    [JsonConverter(typeof(ContentConverter))]
    internal class ContentDescriptor
    {
        [JsonProperty("handle")]
        public int Handle { get; set; }

        [JsonProperty("type")]
        [JsonConverter(typeof(DefaultStringEnumConverter), ContentType.Unknown)]
        public ContentType ContentType { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }

    internal class ContentConverter : ObjectConverter<ContentDescriptor>
    {
        protected override object ConvertCore(ContentDescriptor content, JToken token)
        {
            Type type;
            if (TryGetType(content.ContentType, out type))
            {
                // The whole token is read again as the tagged class, for example
                // FunctionDescriptor, so its extra fields are filled. An untagged type stays a
                // plain ContentDescriptor.
                return token.ToObject(type);
            }
            return content;
        }
    }

    internal class ContinueRequest
    {
        [JsonProperty("stepaction")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public StepType StepType { get; set; }

        [JsonProperty("stepcount")]
        public int StepCount { get; set; }
    }

    internal class EvaluateRequest
    {
        [JsonProperty("frame")]
        public int Frame { get; set; }

        [JsonProperty("expression")]
        public string Expression { get; set; }

        [JsonProperty("global")]
        public bool IsGlobal { get; set; }
    }

    internal class EventConverter : ObjectConverter<EventPacket>
    {
        /// <summary>
        /// Same dispatch as ContentConverter, keyed on the packet's EventType.
        /// </summary>
        protected override object ConvertCore(EventPacket packet, JToken token)
        {
            Type type;
            if (TryGetType(packet.EventType, out type))
            {
                return token.ToObject(type);
            }
            return packet;
        }
    }

    internal class ExceptionBreakEvent
    {
        [JsonProperty("uncaught")]
        public bool IsUncaught { get; set; }

        /// <summary>
        /// The exception arrives under "exception" and is kept as a string.
        /// </summary>
        [JsonProperty("exception")]
        public string Message { get; set; }

        [JsonProperty("sourceLine")]
        public int SourceLine { get; set; }

        [JsonProperty("sourceColumn")]
        public int SourceColumn { get; set; }

        [JsonProperty("script")]
        public ScriptDescriptor Script { get; set; }
    }

    /// <summary>
    /// Handle and type are inherited. Receiver, function and script are handle-only references,
    /// resolved through an IObjectLookup.
    /// </summary>
    internal class FrameDescriptor : ContentDescriptor
    {
        [JsonProperty("index")]
        public int Index { get; set; }

        [JsonProperty("position")]
        public int Position { get; set; }

        [JsonProperty("line")]
        public int Line { get; set; }

        [JsonProperty("column")]
        public int Column { get; set; }

        [JsonProperty("receiver")]
        public ObjectReference Receiver { get; set; }

        [JsonProperty("func")]
        public ObjectReference Function { get; set; }

        [JsonProperty("script")]
        public ObjectReference Script { get; set; }

        [JsonProperty("arguments")]
        public IEnumerable<VariableReference> Arguments { get; set; }

        [JsonProperty("locals")]
        public IEnumerable<VariableReference> Locals { get; set; }

        [JsonProperty("scopes")]
        public IEnumerable<ScopeDescriptor> Scopes { get; set; }
    }

    internal class FrameRequest
    {
        [JsonProperty("number")]
        public int Number { get; set; }
    }

    internal class FunctionDescriptor : ObjectDescriptor
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("inferredName")]
        public string InferredName { get; set; }

        [JsonProperty("position")]
        public int Position { get; set; }

        [JsonProperty("line")]
        public int Line { get; set; }

        [JsonProperty("column")]
        public int Column { get; set; }

        [JsonProperty("script")]
        public ObjectReference Script { get; set; }
    }

    /// <summary>
    /// Constructor, prototypes and properties are handle references, not nested objects.
    /// </summary>
    internal class ObjectDescriptor : ContentDescriptor
    {
        [JsonProperty("className")]
        public string ClassName { get; set; }

        [JsonProperty("constructorFunction")]
        public ObjectReference ConstructorFunction { get; set; }

        [JsonProperty("protoObject")]
        public ObjectReference ProtoObject { get; set; }

        [JsonProperty("prototypeObject")]
        public ObjectReference PrototypeObject { get; set; }

        [JsonProperty("properties")]
        public IEnumerable<PropertyReference> Properties { get; set; }
    }
    
    /// <summary>
    /// The reply body is an object whose property names are handles. The keys are discarded,
    /// because LookupExtensions matches items on their own Handle field.
    /// </summary>
    internal class LookupConverter : ReaderConverter<LookupResponse>
    {
        public override object ReadJson(JsonReader reader, Type type, object value, JsonSerializer serializer)
        {
            var content = new Dictionary<string, ContentDescriptor>();
            // Each value is deserialized as ContentDescriptor, so it passes through
            // ContentConverter and arrives already refined to its tagged subclass.
            serializer.Populate(reader, content);
            // The objects keyed by handle become the response `Objects` collection.
            return new LookupResponse { Objects = content.Values.ToArray() };
        }
    }

    internal class LookupRequest
    {
        /// <summary>
        /// Handles of the values to fetch, which are matched later against
        /// ContentDescriptor.Handle.
        /// </summary>
        [JsonProperty("handles")]
        public IEnumerable<int> Handles { get; set; }

        [JsonProperty("includeSource")]
        public bool IncludeSource { get; set; }
    }

    [JsonConverter(typeof(LookupConverter))]
    internal class LookupResponse : IObjectLookup
    {
        public IEnumerable<ContentDescriptor> Objects { get; set; }
    }
}
