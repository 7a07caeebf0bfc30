/*
 * Implements the V8 debugger protocol on top of the base provider's connection. Each public
 * command method wraps its arguments in a request packet tagged with a command type and sends it
 * through the private SendRequestAsync. That method assigns the packet id, serializes the packet
 * to JSON and hands both to the base class, which pairs the later reply with the id. Incoming
 * messages are deserialized and sorted by packet type: responses go back to the base class as
 * completions or failures, and events are raised as one of three .NET events.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Common.Helpers;
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    internal class V8DebugProvider : DebugProviderBase
    {
        /// <summary>
        /// Subscribers receive the deserialized event body of each matching event packet that
        /// arrives on the connection.
        /// </summary>
        public event EventHandler<EventArgs<AfterCompileEvent>> AfterCompile;
        public event EventHandler<EventArgs<BreakpointBreakEvent>> BreakpointBreak;
        public event EventHandler<EventArgs<ExceptionBreakEvent>> ExceptionBreak;

        public V8DebugProvider(IConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// The awaited result is cast to the typed response packet, so an InvalidCastException is
        /// thrown if the reply's runtime type differs.
        /// </summary>
        public async Task<ResponsePacket<SetBreakpointResponse>> SetBreakpointAsync(SetBreakpointRequest arguments)
        {
            var request = new RequestPacket<SetBreakpointRequest>() { CommandType = CommandType.SetBreakpoint, Arguments = arguments };
            var responsePacket = await SendRequestAsync(request).OnDefaultScheduler();

            return (ResponsePacket<SetBreakpointResponse>)responsePacket;
        }
        /// <summary>
        /// The response is not read: callers can observe only completion or failure of the returned
        /// task.
        /// </summary>
        public Task ChangeBreakpointAsync(ChangeBreakpointRequest arguments)
        {
            var request = new RequestPacket<ChangeBreakpointRequest>() { CommandType = CommandType.ChangeBreakpoint, Arguments = arguments };
            return SendRequestAsync(request);
        }

        public Task ClearBreakpointAsync(ClearBreakpointRequest arguments)
        {
            var request = new RequestPacket<ClearBreakpointRequest>() { CommandType = CommandType.ClearBreakpoint, Arguments = arguments };
            return SendRequestAsync(request);
        }

        public Task SetExceptionBreakAsync(SetExceptionBreakRequest arguments)
        {
            var request = new RequestPacket<SetExceptionBreakRequest>() { CommandType = CommandType.SetExceptionBreak, Arguments = arguments };
            return SendRequestAsync(request);
        }

        /// <summary>
        /// Uses the non-generic packet, so the Continue command goes out with no arguments. The
        /// overload below sends a ContinueRequest instead.
        /// </summary>
        public Task ContinueAsync()
        {
            var request = new RequestPacket() { CommandType = CommandType.Continue };
            return SendRequestAsync(request);
        }

        public Task ContinueAsync(ContinueRequest arguments)
        {
            var request = new RequestPacket<ContinueRequest>() { CommandType = CommandType.Continue, Arguments = arguments };
            return SendRequestAsync(request);
        }

        /// <summary>
        /// Asks for scripts with no filter arguments. The overload below sends a ScriptsRequest for
        /// the same command.
        /// </summary>
        public async Task<ResponsePacket<ScriptsResponse>> GetScriptsAsync()
        {
            var request = new RequestPacket() { CommandType = CommandType.Scripts };
            var responsePacket = await SendRequestAsync(request).OnDefaultScheduler();

            return (ResponsePacket<ScriptsResponse>)responsePacket;
        }

        public async Task<ResponsePacket<ScriptsResponse>> GetScriptsAsync(ScriptsRequest arguments)
        {
            var request = new RequestPacket<ScriptsRequest>() { CommandType = CommandType.Scripts, Arguments = arguments };
            var responsePacket = await SendRequestAsync(request).OnDefaultScheduler();

            return (ResponsePacket<ScriptsResponse>)responsePacket;
        }

        public async Task<ResponsePacket<BacktraceResponse>> GetBacktraceAsync()
        {
            var request = new RequestPacket() { CommandType = CommandType.Backtrace };
            var responsePacket = await SendRequestAsync(request).OnDefaultScheduler();

            return (ResponsePacket<BacktraceResponse>)responsePacket;
        }

        public async Task<ResponsePacket<BacktraceResponse>> GetBacktraceAsync(BacktraceRequest arguments)
        {
            var request = new RequestPacket<BacktraceRequest>() { CommandType = CommandType.Backtrace, Arguments = arguments };
            var responsePacket = await SendRequestAsync(request).OnDefaultScheduler();

            return (ResponsePacket<BacktraceResponse>)responsePacket;
        }

        /// <summary>
        /// Unlike the list-style commands, the reply body is read as a single FrameDescriptor
        /// rather than a wrapper response type.
        /// </summary>
        public async Task<ResponsePacket<FrameDescriptor>> GetFrameAsync(FrameRequest arguments)
        {
            var request = new RequestPacket<FrameRequest>() { CommandType = CommandType.Frame, Arguments = arguments };
            var responsePacket = await SendRequestAsync(request).OnDefaultScheduler();

            return (ResponsePacket<FrameDescriptor>)responsePacket;
        }

        public async Task<ResponsePacket<ScopesResponse>> GetScopesAsync(ScopesRequest arguments)
        {
            var request = new RequestPacket<ScopesRequest>() { CommandType = CommandType.Scopes, Arguments = arguments };
            var responsePacket = await SendRequestAsync(request).OnDefaultScheduler();

            return (ResponsePacket<ScopesResponse>)responsePacket;
        }

        public async Task<ResponsePacket<ScopeDescriptor>> GetScopeAsync(ScopeRequest arguments)
        {
            var request = new RequestPacket<ScopeRequest>() { CommandType = CommandType.Scope, Arguments = arguments };
            var responsePacket = await SendRequestAsync(request).OnDefaultScheduler();

            return (ResponsePacket<ScopeDescriptor>)responsePacket;
        }

        public async Task<ResponsePacket<LookupResponse>> LookupAsync(LookupRequest arguments)
        {
            var request = new RequestPacket<LookupRequest>() { CommandType = CommandType.Lookup, Arguments = arguments };
            var responsePacket = await SendRequestAsync(request).OnDefaultScheduler();

            return (ResponsePacket<LookupResponse>)responsePacket;
        }

        /// <summary>
        /// The evaluation result comes back as a ContentDescriptor body.
        /// </summary>
        public async Task<ResponsePacket<ContentDescriptor>> EvaluateAsync(EvaluateRequest arguments)
        {
            var request = new RequestPacket<EvaluateRequest>() { CommandType = CommandType.Evaluate, Arguments = arguments };
            var responsePacket = await SendRequestAsync(request).OnDefaultScheduler();

            return (ResponsePacket<ContentDescriptor>)responsePacket;
        }

        /// <summary>
        /// Every command method routes through here, so id assignment and JSON serialization happen
        /// in one place.
        /// </summary>
        private async Task<ResponsePacket> SendRequestAsync(RequestPacket request)
        {
            // Overwrites any id already on the packet. This must run before serialization, because
            // the JSON carries the id the reply is matched against.
            request.PacketId = GetNextRequestId();

            var followUpPacket = JsonConvert.SerializeObject(request);
            // The base overload receives both the id and the serialized text, and its result is
            // cast to ResponsePacket.
            var expectedResponse = await SendRequestAsync(request.PacketId, followUpPacket).OnDefaultScheduler();

            return (ResponsePacket)expectedResponse;
        }

        protected override void OnMessageReceived(string message)
        {
            // The static type is ProtocolPacket. Dispatch below depends on the deserialized
            // object's runtime type being the concrete packet subclass.
            var packet = JsonConvert.DeserializeObject<ProtocolPacket>(message);
            this.OnPacketReceived(packet);
        }

        private void OnPacketReceived(ProtocolPacket packet)
        {
            // Passing a dynamic argument defers overload binding to run time. If the object cannot
            // convert to the handler's parameter type, the call throws instead of compiling to a
            // cast.
            dynamic parsedPacket = packet;
            // Packet types other than Response and Event fall through the switch and are dropped
            // without notice.
            switch (packet.PacketType)
            {
                case PacketType.Response:
                    this.OnResponseReceived(parsedPacket);
                    break;
                case PacketType.Event:
                    this.OnEventReceived(parsedPacket);
                    break;
            }
        }

        private void OnResponseReceived(ResponsePacket packet)
        {
            // A successful reply completes the pending request with the whole packet. Otherwise
            // only the reply's Message text is passed on as the failure reason.
            if (packet.IsSuccess)
            {
                this.OnRequestCompleted(packet.RequestId, packet);
            }
            else
            {
                this.OnRequestFailed(packet.RequestId, packet.Message);
            }
        }

        private void OnEventReceived(EventPacket packet)
        {
            // Same runtime binding as above. Each Raise method takes a closed generic EventPacket,
            // so the object must actually be, for example, EventPacket<AfterCompileEvent>, or
            // binding fails at run time.
            dynamic parsedPacket = packet;
            switch (packet.EventType)
            {
                case EventType.AfterCompile:
                    this.RaiseAfterCompile(parsedPacket);
                    break;
                case EventType.BreakpointBreak:
                    this.RaiseBreakpointBreak(parsedPacket);
                    break;
                case EventType.ExceptionBreak:
                    this.RaiseExceptionBreak(parsedPacket);
                    break;
                // Event types without a handler here are ignored.
                default:
                    break;
            }
        }

        private void RaiseAfterCompile(EventPacket<AfterCompileEvent> packet)
        {
            // The event arguments are built by a lambda that wraps the packet's Body. The sender
            // passed along is this provider.
            EventHelper.RaiseEvent(this, this.AfterCompile, () =>
            {
                return new EventArgs<AfterCompileEvent>(packet.Body);
            });
        }

        private void RaiseBreakpointBreak(EventPacket<BreakpointBreakEvent> packet)
        {
            // Raised when execution stops at a breakpoint; the BreakpointBreakEvent body is
            // forwarded unchanged.
            EventHelper.RaiseEvent(this, this.BreakpointBreak, () =>
            {
                return new EventArgs<BreakpointBreakEvent>(packet.Body);
            });
        }

        private void RaiseExceptionBreak(EventPacket<ExceptionBreakEvent> packet)
        {
            // Raised when execution stops on an exception; the ExceptionBreakEvent body is
            // forwarded unchanged.
            EventHelper.RaiseEvent(this, this.ExceptionBreak, () =>
            {
                return new EventArgs<ExceptionBreakEvent>(packet.Body);
            });
        }
    }
}
