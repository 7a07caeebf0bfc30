/*
 * Drives the WebKit remote debugging JSON protocol over a connection handled by DebugProviderBase.
 * Each public method builds a RequestPacket from a method name and optional parameters. The
 * private SendRequestAsync gives that packet a fresh id, serializes it and hands the id and text
 * to the base class. It then returns the reply as a raw JToken, which the generic overload turns
 * into ResponsePacket<TResponse> and unwraps to its Result. Incoming text reaches
 * OnMessageReceived, where messages with an "id" complete or fail a pending request and messages
 * without one are dispatched as events.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.DebuggerEngine.WebKit
{
    internal class WebKitDebugProvider : DebugProviderBase
    {
        #region Constants

        /// <summary>
        /// Request method names placed in the packet's Method; the three *Handler constants further
        /// down are event method names matched in OnEventReceived, not requests.
        /// </summary>
        private const string EnableDebuggerMethod = "Debugger.enable";

        private const string DisableDebuggerMethod = "Debugger.disable";

        private const string SetBreakpointsActiveCommand = "Debugger.setBreakpointsActive";

        private const string SetBreakpointMethod = "Debugger.setBreakpoint";

        private const string RemoveBreakpointMethod = "Debugger.removeBreakpoint";

        private const string GetBacktraceMethod = "Debugger.getBacktrace";

        private const string GetPropertiesMethod = "Runtime.getProperties";

        private const string EvaluateMethod = "Debugger.evaluateOnCallFrame";

        private const string PauseMethod = "Debugger.pause";

        private const string ResumeMethod = "Debugger.resume";

        private const string StepOverMethod = "Debugger.stepOver";

        private const string StepIntoMethod = "Debugger.stepInto";

        private const string StepOutMethod = "Debugger.stepOut";

        private const string ScriptParsedHandler = "Debugger.scriptParsed";

        private const string ScriptPausedHandler = "Debugger.paused";

        private const string ScriptResumedHandler = "Debugger.resumed";

        #endregion

        #region ScriptParsed

        /// <summary>
        /// Raised when a Debugger.scriptParsed event arrives, carrying the event's parameters.
        /// </summary>
        public event EventHandler<EventArgs<ScriptParsedEvent>> ScriptParsed;

        #endregion

        #region ScriptPaused

        /// <summary>
        /// Raised for a Debugger.paused event with its parameters read as ScriptPausedEvent.
        /// </summary>
        public event EventHandler<EventArgs<ScriptPausedEvent>> ScriptPaused;
        
        #endregion

        #region ScriptResumed

        /// <summary>
        /// Raised for Debugger.resumed; the event body is not read, so no payload is passed.
        /// </summary>
        public event EventHandler ScriptResumed;
        
        #endregion

        public WebKitDebugProvider(IConnection connection) : base(connection)
        {
        }

        #region Public

        /// <summary>
        /// The returned task completes when the reply arrives, but the reply's content is
        /// discarded.
        /// </summary>
        public Task EnableDebuggerAsync()
        {
            var packet = new RequestPacket()
            {
                Method = EnableDebuggerMethod
            };

            return this.SendRequestAsync(packet);
        }

        public Task DisableDebuggerAsync()
        {
            var packet = new RequestPacket()
            {
                Method = DisableDebuggerMethod
            };

            return this.SendRequestAsync(packet);
        }

        /// <summary>
        /// Parameters go into the packet as the request's Parameters; the reply content is
        /// discarded.
        /// </summary>
        public Task SetBreakpointsActiveAsync(SetBreakpointsActiveRequest request)
        {
            var packet = new RequestPacket<SetBreakpointsActiveRequest>()
            {

                Method = SetBreakpointsActiveCommand,
                Parameters = request
            };

            return this.SendRequestAsync(packet);
        }

        /// <summary>
        /// The reply's Result is returned as a SetBreakpointResponse.
        /// </summary>
        public Task<SetBreakpointResponse> SetBreakpointAsync(SetBreakpointRequest request)
        {
            var packet = new RequestPacket<SetBreakpointRequest>()
            {
                Method = SetBreakpointMethod,
                Parameters = request
            };

            return this.SendRequestAsync<SetBreakpointResponse>(packet);
        }

        public Task RemoveBreakpointAsync(RemoveBreakpointRequest request)
        {
            var packet = new RequestPacket<RemoveBreakpointRequest>()
            {
                Method = RemoveBreakpointMethod,
                Parameters = request
            };

            return this.SendRequestAsync(packet);
        }

        /// <summary>
        /// Sent without parameters.
        /// </summary>
        public Task<GetBacktraceResponse> GetBacktraceAsync()
        {
            var packet = new RequestPacket()
            {
                Method = GetBacktraceMethod
            };

            return this.SendRequestAsync<GetBacktraceResponse>(packet);
        }

        public Task<GetPropertiesResponse> GetPropertiesAsync(GetPropertiesRequest request)
        {
            var packet = new RequestPacket<GetPropertiesRequest>()
            {
                Method = GetPropertiesMethod,
                Parameters = request
            };

            return this.SendRequestAsync<GetPropertiesResponse>(packet);
        }

        public Task<EvaluateResponse> EvaluateAsync(EvaluateRequest request)
        {
            var packet = new RequestPacket<EvaluateRequest>()
            {
                Method = EvaluateMethod,
                Parameters = request
            };

            return this.SendRequestAsync<EvaluateResponse>(packet);
        }

        /// <summary>
        /// Like the other parameterless commands, only completion of the reply is observed.
        /// </summary>
        public Task PauseAsync()
        {
            var packet = new RequestPacket()
            {
                Method = PauseMethod
            };

            return this.SendRequestAsync(packet);
        }

        public Task ResumeAsync()
        {
            var packet = new RequestPacket()
            {
                Method = ResumeMethod
            };

            return this.SendRequestAsync(packet);
        }

        public Task StepOverAsync()
        {
            var packet = new RequestPacket()
            {
                Method = StepOverMethod
            };

            return this.SendRequestAsync(packet);
        }

        public Task StepIntoAsync()
        {
            var packet = new RequestPacket()
            {
                Method = StepIntoMethod
            };

            return this.SendRequestAsync(packet);
        }

        public Task StepOutAsync()
        {
            var packet = new RequestPacket()
            {
                Method = StepOutMethod
            };

            return this.SendRequestAsync(packet);
        }

        #endregion

        #region Private

        /// <summary>
        /// Waits for the raw reply, then reads the whole message as ResponsePacket&lt;TResponse&gt;
        /// and returns only its Result field.
        /// </summary>
        private async Task<TResponse> SendRequestAsync<TResponse>(RequestPacket packet)
        {
            var token = await this.SendRequestAsync(packet).OnDefaultScheduler();
            var response = token.ToObject<ResponsePacket<TResponse>>();
            return response.Result;
        }

        /// <summary>
        /// The id is set before serializing so the JSON carries it, and the same id goes to the
        /// base call, matching the id that OnResponseReceived later reports.
        /// </summary>
        private async Task<JToken> SendRequestAsync(RequestPacket packet)
        {
            var id = this.GetNextRequestId();
            packet.Id = id;

            var content = JsonConvert.SerializeObject(packet);
            var response = await this.SendRequestAsync(id, content).OnDefaultScheduler();

            // OnResponseReceived completes requests with the JToken of the reply, so this cast
            // recovers that token.
            var token = (JToken)response;
            return token;
        }

        /// <summary>
        /// The message is parsed with no target type, giving a JToken. For example, {"id":5,...}
        /// counts as a response, while {"method":"Debugger.paused",...} has no id and counts as an
        /// event.
        /// </summary>
        protected override void OnMessageReceived(string message)
        {
            var token = (JToken)JsonConvert.DeserializeObject(message);

            var id = token.SelectToken("id");
            if (id != null)
            {
                this.OnResponseReceived(token);
            }
            else
            {
                this.OnEventReceived(token);
            }
        }

        /// <summary>
        /// A reply with an error fails the request with the error's message. Otherwise the full
        /// token is passed on, so the typed overload can re-read it with its own result type.
        /// </summary>
        private void OnResponseReceived(JToken token)
        {
            var packet = token.ToObject<ResponsePacket>();
            var error = packet.Error;
            if (error == null)
            {
                this.OnRequestCompleted(packet.Id, token);
            }
            else
            {
                this.OnRequestFailed(packet.Id, error.Message);
            }
        }

        /// <summary>
        /// The event is read first untyped only to get Method, and the matching Raise method reads
        /// it again with its typed body. Methods matching none of the three handler names are
        /// ignored.
        /// </summary>
        private void OnEventReceived(JToken token)
        {
            var packet = token.ToObject<EventPacket>();
            switch (packet.Method)
            {
                case WebKitDebugProvider.ScriptParsedHandler:
                    this.RaiseScriptParsed(token);
                    break;
                case WebKitDebugProvider.ScriptPausedHandler:
                    this.RaiseScriptPaused(token);
                    break;
                case WebKitDebugProvider.ScriptResumedHandler:
                    this.RaiseScriptResumed();
                    break;
            }
        }

        private void RaiseScriptParsed(JToken token)
        {
            var packet = token.ToObject<EventPacket<ScriptParsedEvent>>();
            // The event arguments are given as a lambda rather than built up front.
            EventHelper.RaiseEvent(this, this.ScriptParsed, () => new EventArgs<ScriptParsedEvent>(packet.Parameters));
        }

        private void RaiseScriptPaused(JToken token)
        {
            var packet = token.ToObject<EventPacket<ScriptPausedEvent>>();
            EventHelper.RaiseEvent(this, this.ScriptPaused, () => new EventArgs<ScriptPausedEvent>(packet.Parameters));
        }

        /// <summary>
        /// No token is needed because the resumed event carries no payload to forward.
        /// </summary>
        private void RaiseScriptResumed()
        {
            EventHelper.RaiseEvent(this, this.ScriptResumed);
        }

        #endregion
    }
}
