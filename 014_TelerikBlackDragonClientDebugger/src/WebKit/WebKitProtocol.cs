/*
 * JSON shapes for the WebKit remote inspector protocol, serialized with Json.NET attributes. Each
 * envelope is a non-generic class holding only id, method or error, plus a generic subclass that
 * adds the typed params or result. The remaining classes are payloads for breakpoints, call frames
 * and scopes, object properties, evaluation, and the scriptParsed and paused events. They refer to
 * each other through ScriptLocation and ObjectDescriptor.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.WebKit
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    // The messages of the WebKit remote inspector protocol that the debug provider and process
    // send and read: requests carry an id, method and params; replies echo the id with a result
    // or an error; events carry a method and params.

    internal class RequestPacket
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("method")]
        public string Method { get; set; }
    }

    internal class RequestPacket<TParameters> : RequestPacket
    {
        [JsonProperty("params")]
        public TParameters Parameters { get; set; }
    }

    internal class ResponsePacket
    {
        /// <summary>
        /// This matches the Id of the RequestPacket being answered.
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Set only when the request failed.
        /// </summary>
        [JsonProperty("error")]
        public ErrorDescriptor Error { get; set; }
    }

    /// <summary>
    /// When Error is set, Result is not filled in.
    /// </summary>
    internal class ResponsePacket<TResult> : ResponsePacket
    {
        [JsonProperty("result")]
        public TResult Result { get; set; }
    }

    internal class ErrorDescriptor
    {
        [JsonProperty("code")]
        public int Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }

    internal class EventPacket
    {
        [JsonProperty("method")]
        public string Method { get; set; }
    }

    internal class EventPacket<TParameters> : EventPacket
    {
        [JsonProperty("params")]
        public TParameters Parameters { get; set; }
    }

    internal class ScriptLocation
    {
        /// <summary>
        /// This is the id reported by ScriptParsedEvent, which is how a location is tied to a
        /// script URL.
        /// </summary>
        [JsonProperty("scriptId")]
        public string ScriptId { get; set; }

        /// <summary>
        /// In this protocol line and column numbers count from zero.
        /// </summary>
        [JsonProperty("lineNumber")]
        public int LineNumber { get; set; }

        [JsonProperty("columnNumber")]
        public int ColumnNumber { get; set; }
    }

    internal class SetBreakpointsActiveRequest
    {
        [JsonProperty("active")]
        public bool Active { get; set; }
    }

    internal class SetBreakpointRequest
    {
        [JsonProperty("location")]
        public ScriptLocation Location { get; set; }

        /// <summary>
        /// A null condition leaves the key out of the JSON entirely instead of sending a null, so
        /// the breakpoint is unconditional.
        /// </summary>
        [JsonProperty("condition", NullValueHandling = NullValueHandling.Ignore)]
        public string Condition { get; set; }
    }

    internal class SetBreakpointResponse
    {
        /// <summary>
        /// Keep this id. RemoveBreakpointRequest needs it, and a paused event lists it under
        /// hitBreakpoints.
        /// </summary>
        [JsonProperty("breakpointId")]
        public string BreakpointId { get; set; }
    }

    internal class RemoveBreakpointRequest
    {
        [JsonProperty("breakpointId")]
        public string BreakpointId { get; set; }
    }

    internal class GetBacktraceResponse
    {
        [JsonProperty("callFrames")]
        public IEnumerable<CallFrameDescriptor> CallFrames { get; set; }
    }

    internal class CallFrameDescriptor
    {
        /// <summary>
        /// EvaluateRequest passes this id so an expression runs in this frame's scope.
        /// </summary>
        [JsonProperty("callFrameId")]
        public string CallFrameId { get; set; }

        [JsonProperty("functionName")]
        public string FunctionName { get; set; }

        [JsonProperty("location")]
        public ScriptLocation Location { get; set; }

        /// <summary>
        /// Each scope's object carries an ObjectId, and its variables are fetched with
        /// GetPropertiesRequest.
        /// </summary>
        [JsonProperty("scopeChain")]
        public IEnumerable<ScopeDescriptor> ScopeChain { get; set; }

        /// <summary>
        /// The JSON key is "this", which is a C# keyword, so the property is given another name.
        /// </summary>
        [JsonProperty("this")]
        public ObjectDescriptor Context { get; set; }
    }

    internal class ScopeDescriptor
    {
        [JsonProperty("type")]
        [JsonConverter(typeof(DefaultStringEnumConverter), ScopeType.Other)]
        public ScopeType ScopeType { get; set; }

        [JsonProperty("object")]
        public ObjectDescriptor ScopeObject { get; set; }
    }

    /// <summary>
    /// A remote value; only objects carry an id, by which their properties are fetched.
    /// </summary>
    internal class ObjectDescriptor
    {
        [JsonProperty("objectId")]
        public string ObjectId { get; set; }

        [JsonProperty("type")]
        [JsonConverter(typeof(DefaultStringEnumConverter), ObjectType.Undefined)]
        public ObjectType ObjectType { get; set; }

        [JsonProperty("className")]
        public string ClassName { get; set; }

        /// <summary>
        /// Json.NET fills this with a plain value for primitives, or with a token for anything
        /// structured.
        /// </summary>
        [JsonProperty("value")]
        public object Value { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }

    internal class PropertyDescriptor
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("value")]
        public ObjectDescriptor Value { get; set; }

        /// <summary>
        /// An accessor property may come with a getter function object instead of a value.
        /// </summary>
        [JsonProperty("get")]
        public ObjectDescriptor Getter { get; set; }

        [JsonProperty("wasThrown")]
        public bool WasThrown { get; set; }
    }

    internal class GetPropertiesRequest
    {
        [JsonProperty("objectId")]
        public string ObjectId { get; set; }

        /// <summary>
        /// When true, the reply lists only the object's own properties and not those inherited
        /// through its prototype chain.
        /// </summary>
        [JsonProperty("ownProperties")]
        public bool OwnProperties { get; set; }
    }

    internal class GetPropertiesResponse
    {
        /// <summary>
        /// The protocol names the property list "result", the same key used by the response
        /// envelope.
        /// </summary>
        [JsonProperty("result")]
        public IEnumerable<PropertyDescriptor> Properties { get; set; }
    }

    internal class EvaluateRequest
    {
        [JsonProperty("callFrameId")]
        public string CallFrameId { get; set; }

        [JsonProperty("expression")]
        public string Expression { get; set; }
    }

    internal class EvaluateResponse
    {
        [JsonProperty("result")]
        public ObjectDescriptor Result { get; set; }

        /// <summary>
        /// When true, Result describes the exception the expression threw, not a computed value.
        /// </summary>
        [JsonProperty("wasThrown")]
        public bool WasThrown { get; set; }
    }

    internal class ScriptParsedEvent
    {
        [JsonProperty("scriptId")]
        public string ScriptId { get; set; }

        [JsonProperty("url")]
        public string Url { get; set; }
    }

    internal class ScriptPausedEvent
    {
        [JsonProperty("callFrames")]
        public IEnumerable<CallFrameDescriptor> CallFrames { get; set; }

        [JsonProperty("reason")]
        public string Reason { get; set; }

        /// <summary>
        /// These are the ids returned by SetBreakpointResponse, for the breakpoints that caused
        /// this pause.
        /// </summary>
        [JsonProperty("hitBreakpoints")]
        public IEnumerable<string> HitBreakpoints { get; set; }
    }
}
