/*
 * Runs a WebKit remote debugging session on top of the shared debug-process base. On connect it
 * builds a provider over the connection, subscribes to script-parsed and paused events, enables
 * the debugger and turns breakpoints on. Parsed scripts become registered modules when their URL
 * maps to a local file path. Breakpoints are mapped from project to device positions and set by
 * script id, and the device id is stored on the binding. Each pause caches its call frames, which
 * later feed stack frames, scope objects, properties and evaluations, with device positions mapped
 * back to project positions.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.WebKit
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Logging;
    using Telerik.BlackDragon.Client.Core;
    using Mobile.WebInspector;

    internal class WebKitDebugProcess : DebugProcessBase, IBridgeProcess
    {
        /// <summary>
        /// Null until OnConnected runs, and every provider-backed method below depends on it, so
        /// none of them may be called before connection.
        /// </summary>
        private WebKitDebugProvider provider;
        /// <summary>
        /// Call frames from the most recent pause, replaced by BreakExecution on each pause and
        /// fetched through a backtrace request by GetFramesAsync only when null or empty.
        /// </summary>
        private IEnumerable<CallFrameDescriptor> stackTrace;

        public WebKitDebugProcess(IRemoteDebuggable debuggable) : base(debuggable)
        {
        }

        /// <summary>
        /// A binding is registered only when the device returned an id. If the file or position
        /// cannot be mapped, nothing is registered and no failure event is raised. Only exceptions
        /// are logged and reported as a bind failure.
        /// </summary>
        public async Task BindBreakpointAsync(IBreakpoint breakpoint)
        {
            var binding = new DebugBreakpointBinding(this, breakpoint);

            try
            {
                await this.BindBreakpointCoreAsync(binding);

                if (binding.Id != null)
                {
                    this.RegisterBinding(binding);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(ex);
                this.RaiseBreakpointBindFailure(breakpoint);
            }
        }

        /// <summary>
        /// Both mappings must succeed for a request to be sent. Otherwise the binding's Id is left
        /// as it was.
        /// </summary>
        private async Task BindBreakpointCoreAsync(IBreakpointBinding binding)
        {
            var breakpoint = binding.Breakpoint;
            var url = breakpoint.FileName;
            var location = breakpoint.Location.StartPosition;

            IModule module;
            if (this.TryMapModule(url, out module))
            {
                SourcePosition devicePosition;
                // Translates the project line and column into the device script's line and column.
                if (this.TryMapToDevice(url, location, out devicePosition))
                {
                    var request = new SetBreakpointRequest
                    {
                        Location = new ScriptLocation
                        {
                            ScriptId = module.Id,
                            LineNumber = devicePosition.Line,
                            ColumnNumber = devicePosition.Column
                        },
                        Condition = breakpoint.Condition
                    };

                    var response = await this.provider.SetBreakpointAsync(request);
                    // This device id is the key that TryGetBinding later matches against the ids
                    // in a pause event's HitBreakpoints.
                    binding.Id = response.BreakpointId;
                }
            }
        }

        /// <summary>
        /// Removes first and then rebinds the same binding object, so a successful rebind
        /// overwrites Id with the new device id. Exceptions are not caught here and reach the
        /// caller.
        /// </summary>
        public async Task UpdateBreakpointAsync(IBreakpointBinding binding)
        {
            await this.RemoveBreakpointCoreAsync(binding);
            await this.BindBreakpointCoreAsync(binding);
        }

        /// <summary>
        /// The device-side removal is awaited before unregistering, so if it throws, the binding
        /// stays registered.
        /// </summary>
        public async Task RemoveBreakpointAsync(IBreakpointBinding binding)
        {
            await this.RemoveBreakpointCoreAsync(binding);
            this.UnregisterBinding(binding);
        }

        private Task RemoveBreakpointCoreAsync(IBreakpointBinding binding)
        {
            var request = new RemoveBreakpointRequest { BreakpointId = binding.Id };
            return this.provider.RemoveBreakpointAsync(request);
        }

        /// <summary>
        /// Reuses the frames cached at the last pause and asks the device for a backtrace only when
        /// there are none. ToArray forces the lazy CreateFrames iterator once, so the caller gets a
        /// fixed list.
        /// </summary>
        public async Task<IEnumerable<IStackFrame>> GetFramesAsync()
        {
            if (this.stackTrace.IsNullOrEmpty())
            {
                var response = await this.provider.GetBacktraceAsync();
                this.stackTrace = response.CallFrames;
            }

            var frames = this.CreateFrames(this.stackTrace);
            return frames.ToArray();
        }

        /// <summary>
        /// Lazily yields one frame per descriptor whose script id is a registered module and whose
        /// position maps back into the project. Other descriptors are skipped, so there can be
        /// fewer frames than descriptors. Data keeps the descriptor for GetObjectsAsync.
        /// </summary>
        private IEnumerable<IStackFrame> CreateFrames(IEnumerable<CallFrameDescriptor> descriptors)
        {
            foreach (var descriptor in descriptors)
            {
                var locationInScript = descriptor.Location;
                // Device-side line and column as reported in the call frame.
                var sourcePosition = new SourcePosition(locationInScript.LineNumber, 
                    locationInScript.ColumnNumber);

                IModule module;
                if (this.TryGetModule(locationInScript.ScriptId, out module))
                {
                    SourcePosition projectPosition;
                    if (this.TryMapToProject(module.FullName, sourcePosition, out projectPosition))
                    {
                        // Turns the mapped project position into a source span for the frame.
                        var locationInProject = LanguageHelper
                            .GetValidLineSpan(module.FullName, projectPosition);
                        
                        yield return new DebugStackFrame(this, module, this.MainThread)
                        {
                            Id = descriptor.CallFrameId,
                            FileName = module.FullName,
                            FunctionName = descriptor.FunctionName,
                            SourceSpan = locationInProject,
                            Data = descriptor
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Locals come first, followed by "this" and one entry per non-global scope.
        /// </summary>
        public async Task<IEnumerable<IEvaluationResult>> GetObjectsAsync(IStackFrame frame)
        {
            var descriptor = (CallFrameDescriptor)frame.Data;
            var locals = await this.GetLocalsAsync(descriptor);
            var results = this.CreateResults(descriptor);
            return locals.Concat(results).ToArray();
        }

        private async Task<IEnumerable<IEvaluationResult>> GetLocalsAsync(CallFrameDescriptor descriptor)
        {
            if (descriptor.ScopeChain != null)
            {
                // Only the first scope of Local type has its object's properties expanded into
                // locals.
                var scopeObject = descriptor.ScopeChain.Where(scope => 
                    scope.ScopeType == ScopeType.Local).Select(scope => 
                        scope.ScopeObject).FirstOrDefault();

                if (scopeObject != null)
                {
                    var properties = await this.GetPropertiesAsync(scopeObject);
                    return properties;
                }
            }

            return Enumerable.Empty<IEvaluationResult>();
        }

        /// <summary>
        /// Yields lazily. The global scope is skipped, and each other scope is named by its type in
        /// brackets. For example, a Local scope appears as "[Local]" in addition to the locals
        /// already expanded from it.
        /// </summary>
        private IEnumerable<IEvaluationResult> CreateResults(CallFrameDescriptor descriptor)
        {
            if (descriptor.Context != null)
            {
                yield return this.CreateResult("this", descriptor.Context);
            }

            if (descriptor.ScopeChain != null)
            {
                foreach (var scope in descriptor.ScopeChain)
                {
                    if (scope.ScopeType == ScopeType.Global)
                    {
                        continue;
                    }

                    var name = string.Format("[{0}]", scope.ScopeType);
                    yield return this.CreateResult(name, scope.ScopeObject);
                }
            }
        }


        public async Task<IEnumerable<IEvaluationResult>> GetChildrenAsync(IEvaluationResult result)
        {
            // Data holds the ObjectDescriptor that the descriptor-based CreateResult stored on the
            // result.
            var descriptor = (ObjectDescriptor)result.Data;
            var properties = await this.GetPropertiesAsync(descriptor);
            return properties.ToArray();
        }

        private async Task<IEnumerable<IEvaluationResult>> GetPropertiesAsync(ObjectDescriptor descriptor)
        {
            // Asks only for the object's own properties, not those reached through its prototype
            // chain.
            var request = new GetPropertiesRequest
            {
                ObjectId = descriptor.ObjectId,
                OwnProperties = true
            };

            var response = await this.provider.GetPropertiesAsync(request);
            // A null property list yields an empty sequence. The Select is lazy and is
            // materialized by the caller.
            return response.Properties != null ?
                response.Properties.Select(this.CreateResult) : Enumerable.Empty<IEvaluationResult>();
        }

        private IEvaluationResult CreateResult(PropertyDescriptor property)
        {
            // An accessor property has no value, so its getter's descriptor is shown in its place.
            var descriptor = property.Value ?? property.Getter;
            return this.CreateResult(property.Name, descriptor, property.WasThrown);
        }

        /// <summary>
        /// A script exception comes back as a response with WasThrown set. Any exception from the
        /// request itself is turned into a result carrying its message instead of being thrown.
        /// </summary>
        public async Task<IEvaluationResult> EvaluateAsync(IStackFrame frame, string expression)
        {
            var request = new EvaluateRequest
            {
                CallFrameId = frame.Id,
                Expression = expression
            };

            try
            {
                var response = await this.provider.EvaluateAsync(request);
                var result = this.CreateResult(expression, response.Result, response.WasThrown);
                return result;
            }
            catch (Exception ex)
            {
                var result = this.CreateResult(expression, ex);
                return result;
            }
        }

        /// <summary>
        /// A null descriptor gives type Undefined, and an empty class name or expression falls back
        /// to the type's name, for example "Undefined". A result is expandable only when the device
        /// gave an object id. Exception text is filled only for thrown values.
        /// </summary>
        private IEvaluationResult CreateResult(string expression,
            ObjectDescriptor descriptor, bool wasThrown = false)
        {
            var type = ObjectType.Undefined;
            string id = null;
            string className = null;
            string text = null;
            string details = null;

            if (descriptor != null)
            {
                id = descriptor.ObjectId;
                type = descriptor.ObjectType;
                className = descriptor.ClassName;
                // Convert.ToString turns a null Value into an empty string.
                text = Convert.ToString(descriptor.Value);

                if (wasThrown)
                {
                    details = descriptor.Description;
                }
            }

            if (string.IsNullOrEmpty(className))
            {
                className = Convert.ToString(type);
            }

            if (string.IsNullOrEmpty(expression))
            {
                expression = Convert.ToString(type);
            }

            var hasChildren = id != null;

            var result = new DebugEvaluationResult(this)
            {
                Id = id,
                ObjectType = type,
                TypeName = className,
                Expression = expression,
                FullExpression = expression,
                StringValue = text,
                IsValidResult = !wasThrown,
                IsExpandable = hasChildren,
                ExceptionText = details,
                Data = descriptor
            };

            return result;
        }

        /// <summary>
        /// Leaves Id, type, Data and IsValidResult at their defaults, so the result carries only
        /// the expression and the error message.
        /// </summary>
        private IEvaluationResult CreateResult(string expression, Exception exception)
        {
            var result = new DebugEvaluationResult(this)
            {
                Expression = expression,
                FullExpression = expression,
                ExceptionText = exception.Message
            };

            return result;
        }

        /// <summary>
        /// Only sends the command. The resulting stop arrives later through the ScriptPaused event.
        /// </summary>
        public Task ResumeAsync()
        {
            return this.provider.ResumeAsync();
        }

        public Task StepIntoAsync()
        {
            return this.provider.StepIntoAsync();
        }

        public Task StepOutAsync()
        {
            return this.provider.StepOutAsync();
        }

        public Task StepOverAsync()
        {
            return this.provider.StepOverAsync();
        }

        protected override IThread CreateThread(string name)
        {
            return new DebugThread(this) { Name = name };
        }

        protected override IBreakpoint CreateBreakpoint(string fileName, SourceSpan location)
        {
            return new DebugBreakpoint(this) { FileName = fileName, Location = location };
        }

        protected override void OnConnected(IConnection connection)
        {
            // A new provider is created for each connection. Handlers are attached before the
            // debugger is enabled, so events raised in response to enabling are handled.
            this.provider = new WebKitDebugProvider(connection);
            this.provider.ScriptParsed += this.OnScriptParsed;
            this.provider.ScriptPaused += this.OnScriptPaused;
            // Not awaited. Any failure during startup is only logged.
            this.StartDebuggerAsync().LogExceptions(Logger);
        }

        private async Task StartDebuggerAsync()
        {
            await this.provider.EnableDebuggerAsync().OnDefaultScheduler();

            // Breakpoints are switched on only after the debugger is enabled.
            var request = new SetBreakpointsActiveRequest();
            request.Active = true;
            await this.provider.SetBreakpointsActiveAsync(request).OnDefaultScheduler();
        }

        private void OnScriptParsed(object sender, EventArgs<ScriptParsedEvent> eventArgs)
        {
            this.LoadModule(eventArgs.Value);
        }

        private void OnScriptPaused(object sender, EventArgs<ScriptPausedEvent> eventArgs)
        {
            this.BreakExecution(eventArgs.Value);
        }

        /// <summary>
        /// Scripts whose URL maps to no local file path are ignored. Breakpoints in them never
        /// bind, and their frames are left out of stack traces.
        /// </summary>
        private void LoadModule(ScriptParsedEvent data)
        {
            var filePath = default(string);
            if (this.TryMapFilePath(data.Url, out filePath))
            {
                var name = Path.GetFileName(filePath);
                // Each registered module takes the next load order value from the base class.
                var order = this.GetNextLoadOrder();
                var module = new DebugModule(this)
                {
                    Id = data.ScriptId,
                    FullName = filePath,
                    ShortName = name,
                    LoadOrder = order
                };
                this.RegisterModule(module);
            }
        }

        private void BreakExecution(ScriptPausedEvent data)
        {
            // Replacing the cache here makes GetFramesAsync return this pause's frames without
            // another device request.
            this.stackTrace = data.CallFrames;

            // A pause with no hit breakpoints is reported as a completed step on the main thread.
            if (data.HitBreakpoints.IsNullOrEmpty())
            {
                RaiseStepComplete(this.MainThread);
            }
            else
            {
                // Every hit id that matches a registered binding raises its own break. Unknown ids
                // are skipped.
                foreach (var bindingId in data.HitBreakpoints)
                {
                    var binding = default(IBreakpointBinding);
                    if (this.TryGetBinding(bindingId, out binding))
                    {
                        this.BreakExecution(binding);
                    }
                }
            }
        }
    }
}
