/*
 * Bridges a V8 debugger protocol connection to the generic debug-process model. Breakpoints,
 * backtraces, variable inspection, evaluation and stepping are turned into provider requests, and
 * the responses become binding, frame, module and evaluation-result objects. OnConnected creates
 * the provider, subscribes to its compile, break and exception events, and starts loading the
 * device's scripts as modules. That module registry is what breakpoint binding and frame creation
 * use to map between project files and device script ids and positions. Values in responses are
 * resolved through handles with TryGetObject, and entries whose handles do not resolve are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.WebInspector;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8 {
  internal class V8DebugProcess : DebugProcessBase, IBridgeProcess {
    /// <summary>
    /// Assigned only in OnConnected, so calls that use it need a connection first; all protocol
    /// traffic goes through it.
    /// </summary>
    private V8DebugProvider provider;

    public V8DebugProcess(IRemoteDebuggable debuggable) : base(debuggable) {
    }

    public async Task BindBreakpointAsync(IBreakpoint breakpoint) {
      string fileName = breakpoint.FileName;
      SourcePosition position = breakpoint.Location.StartPosition;
      SourcePosition devicePosition;
      IModule module;
      // Both mappings must succeed: the file must belong to a module already registered by
      // LoadModule, and the position must translate to device coordinates. Otherwise a bind
      // failure is raised without contacting the device.
      if (this.TryMapModule(fileName, out module) &&
          this.TryMapToDevice(fileName, position, out devicePosition)) {
        // LoadModule stores the script id as a string, so it is converted back to the integer the
        // script-id target needs.
        int moduleId = Convert.ToInt32(module.Id);
        SetBreakpointRequest request = new SetBreakpointRequest {
          Target = moduleId,
          TargetType = TargetType.ScriptId,
          Line = devicePosition.Line,
          Column = devicePosition.Column,
          Condition = breakpoint.Condition,
          IsEnabled = breakpoint.IsEnabled,
        };
        try {
          ResponsePacket<SetBreakpointResponse> packet = await this.provider.SetBreakpointAsync(request);
          // The device-assigned breakpoint number becomes the binding Id as a string.
          // UpdateBreakpointAsync, RemoveBreakpointAsync and BreakExecution convert it back or
          // compare against it.
          string id = Convert.ToString(packet.Body.Breakpoint);
          DebugBreakpointBinding binding = new DebugBreakpointBinding(this, breakpoint) {Id = id};
          this.RegisterBinding(binding);
        }
        catch (Exception exception) {
          // Any failure of the request is logged and reported as a bind failure instead of
          // propagating to the caller.
          this.Logger.LogException(exception);
          this.RaiseBreakpointBindFailure(breakpoint);
      }
      } else {
        this.RaiseBreakpointBindFailure(breakpoint);
      }
    }

    /// <summary>
    /// Resends the breakpoint's current condition and enabled flag under the existing device id;
    /// the binding itself is left unchanged.
    /// </summary>
    public Task UpdateBreakpointAsync(IBreakpointBinding binding) {
      int breakpointId = Convert.ToInt32(binding.Id);
      IBreakpoint breakpoint = binding.Breakpoint;
      ChangeBreakpointRequest request = new ChangeBreakpointRequest {
        BreakpointId = breakpointId,
        Condition = breakpoint.Condition,
        IsEnabled = breakpoint.IsEnabled,
      };
      return this.provider.ChangeBreakpointAsync(request);
    }

    public async Task RemoveBreakpointAsync(IBreakpointBinding binding) {
      int breakpointId = Convert.ToInt32(binding.Id);
      ClearBreakpointRequest request = new ClearBreakpointRequest {BreakpointId = breakpointId};
      await this.provider.ClearBreakpointAsync(request);
      // The binding is unregistered only after the clear request completes; if that request
      // throws, the binding stays registered.
      this.UnregisterBinding(binding);
    }

    public async Task<IEnumerable<IStackFrame>> GetFramesAsync() {
      ResponsePacket<BacktraceResponse> packet = await this.provider.GetBacktraceAsync();
      IEnumerable<IStackFrame> frames = this.CreateFrames(packet);
      // ToArray runs the lazy CreateFrames iterator immediately, so callers get a fixed snapshot.
      return frames.ToArray();
    }

    /// <summary>
    /// A frame is dropped if its script or function handle does not resolve, its script is not a
    /// registered module, or its position does not map back to the project. The result can
    /// therefore be shorter than the backtrace, and Ids keep the device frame index, which is what
    /// GetLocalsAsync, GetScopesAsync and EvaluateAsync send back.
    /// </summary>
    private IEnumerable<IStackFrame> CreateFrames(ResponsePacket<BacktraceResponse> packet) {
      foreach (FrameDescriptor frame in packet.Body.Frames) {
        SourcePosition devicePosition = new SourcePosition(frame.Line, frame.Column);
        ScriptDescriptor script;
        FunctionDescriptor function;
        if (packet.TryGetObject(frame.Script, out script) &&
            packet.TryGetObject(frame.Function, out function)) {
          string moduleId = Convert.ToString(script.Id);
          IModule module;
          SourcePosition position;
          if (this.TryGetModule(moduleId, out module) &&
              this.TryMapToProject(module.FullName, devicePosition, out position)) {
            string fileName = module.FullName;
            string functionName = function.Name;
            // Functions with no declared name fall back to the name V8 inferred for them.
            if (string.IsNullOrEmpty(functionName)) {
              functionName = function.InferredName;
            }
            string frameId = Convert.ToString(frame.Index);
            SourceSpan location = LanguageHelper.GetValidLineSpan(fileName, position);
            // Every frame is attributed to the main thread.
            yield return new DebugStackFrame(this, module, this.MainThread) {
              Id = frameId,
              FileName = module.FullName,
              FunctionName = functionName,
              SourceSpan = location,
            };
          }
        }
      }
    }

    /// <summary>
    /// Two sequential round-trips for the same frame number; locals come before scope objects in
    /// the combined list.
    /// </summary>
    public async Task<IEnumerable<IEvaluationResult>> GetObjectsAsync(IStackFrame frame) {
      IEnumerable<IEvaluationResult> locals = await this.GetLocalsAsync(frame);
      IEnumerable<IEvaluationResult> scopes = await this.GetScopesAsync(frame);
      IEnumerable<IEvaluationResult> results = locals.Concat(scopes);
      return results.ToArray();
    }

    private async Task<IEnumerable<IEvaluationResult>> GetLocalsAsync(IStackFrame frame) {
      int number = Convert.ToInt32(frame.Id);
      FrameRequest request = new FrameRequest {Number = number};
    
      ResponsePacket<FrameDescriptor> packet = await this.provider.GetFrameAsync(request);
      return this.CreateLocals(packet);
    }

    /// <summary>
    /// The receiver comes first as "this", then arguments, then locals. Any reference whose value
    /// handle is missing from the packet is left out.
    /// </summary>
    private IEnumerable<IEvaluationResult> CreateLocals(ResponsePacket<FrameDescriptor> packet) {
      ContentDescriptor receiver;
      if (packet.TryGetObject(packet.Body.Receiver, out receiver)) {
        yield return this.CreateResult("this", receiver);
      }
      IEnumerable<VariableReference> references = packet.Body.Arguments.Concat(packet.Body.Locals);
      foreach (VariableReference reference in references) {
        ContentDescriptor content;
        if (packet.TryGetObject(reference.Value, out content)) {
          yield return this.CreateResult(reference.Name, content);
        }
      }
    }

    private async Task<IEnumerable<IEvaluationResult>> GetScopesAsync(IStackFrame frame) {
      int number = Convert.ToInt32(frame.Id);
      ScopesRequest request = new ScopesRequest {Number = number};
      ResponsePacket<ScopesResponse> packet = await this.provider.GetScopesAsync(request);
      return this.CreateScopes(packet);
    }

    private IEnumerable<IEvaluationResult> CreateScopes(ResponsePacket<ScopesResponse> packet) {
      foreach (ScopeDescriptor scope in packet.Body.Scopes) {
        ContentDescriptor content;
        // Scope types not defined in ScopeType are ignored. Known ones are labeled with the
        // formatted scope type inside square brackets.
        if (Enum.IsDefined(typeof(ScopeType), scope.ScopeType) &&
            packet.TryGetObject(scope.ScopeObject, out content)) {
          string expression = string.Format("[{0}]", scope.ScopeType);
          yield return this.CreateResult(expression, content);
        }
      }
    }

    public async Task<IEnumerable<IEvaluationResult>> GetChildrenAsync(IEvaluationResult result) {
      int handle = Convert.ToInt32(result.Id);
      // Looks up only the one handle taken from the result Id that CreateResult set from the
      // content handle.
      LookupRequest request = new LookupRequest {Handles = Enumerable.Repeat(handle, 1)};
      ResponsePacket<LookupResponse> packet = await this.provider.LookupAsync(request);
      IEnumerable<IEvaluationResult> results = this.CreateChildren(packet, handle);
      return results.ToArray();
    }

    private IEnumerable<IEvaluationResult> CreateChildren(ResponsePacket<LookupResponse> packet, int handle) {
      ObjectDescriptor descriptor;
      // If the lookup body lacks the handle, there are no children. Otherwise __proto__ comes
      // first, followed by each property that resolves in the packet.
      if (packet.Body.TryGetObject(handle, out descriptor)) {
        ContentDescriptor protoObject;
        if (packet.TryGetObject(descriptor.ProtoObject, out protoObject)) {
          yield return this.CreateResult("__proto__", protoObject);
        }
        foreach(PropertyReference reference in descriptor.Properties) {
          ContentDescriptor content;
          if (packet.TryGetObject(reference, out content)) {
            yield return this.CreateResult(reference.Name, content);
          }
        }
      }
    }

    public async Task<IEvaluationResult> EvaluateAsync(IStackFrame frame, string expression) {
      int number = Convert.ToInt32(frame.Id);
      EvaluateRequest request = new EvaluateRequest {Frame = number, Expression = expression};
      try {
        ResponsePacket<ContentDescriptor> packet = await this.provider.EvaluateAsync(request);
        return this.CreateResult(expression, packet.Body);
      }
      catch (Exception exc) {
        // Evaluation errors become a result carrying the exception message instead of being
        // thrown; such a result has no Id and does not set IsValidResult.
        return this.CreateResult(expression, exc);
      }
    }

    /// <summary>
    /// Id comes from the content handle so GetChildrenAsync can expand the value later. Booleans,
    /// numbers and strings get a StringValue and are never expandable. Objects and functions are
    /// expandable when they have at least one property. Any other content type keeps
    /// ObjectType.Undefined with empty type name and value.
    /// </summary>
    private IEvaluationResult CreateResult(string expression, ContentDescriptor content) {
      string id = Convert.ToString(content.Handle);
      ObjectType objectType = ObjectType.Undefined;
      string typeName = string.Empty;
      string stringValue = string.Empty;
      bool isExpandable = false;
      switch (content.ContentType) {
        case ContentType.Boolean:
          objectType = ObjectType.Boolean;
          stringValue = content.ToString();
          break;
        case ContentType.Number:
          objectType = ObjectType.Number;
          stringValue = content.ToString();
          break;
        case ContentType.String:
          objectType = ObjectType.String;
          stringValue = content.ToString();
          break;
        case ContentType.Object:
          ObjectDescriptor objectContent = (ObjectDescriptor)content;
          objectType = ObjectType.Object;
          typeName = objectContent.ClassName;
          isExpandable = objectContent.Properties.Any();
          break;
        case ContentType.Function:
          FunctionDescriptor functionContent = (FunctionDescriptor)content;
          objectType = ObjectType.Function;
          typeName = functionContent.ClassName;
          stringValue = functionContent.Text;
          isExpandable = functionContent.Properties.Any();
          // When no name was supplied, a function is labeled by its name, or failing that its
          // inferred name.
          if (string.IsNullOrEmpty(expression)) {
            expression = functionContent.Name;
            if (string.IsNullOrEmpty(expression)) {
              expression = functionContent.InferredName;
            }
          }
          break;
      }
      // Blank type names fall back to the content type's name, e.g. a Number gets TypeName
      // "Number".
      if (string.IsNullOrEmpty(typeName)) {
        typeName = Convert.ToString(content.ContentType);
      }
      // Blank expressions also fall back to the content type's name, so a nameless Number result
      // is shown as "Number".
      if (string.IsNullOrEmpty(expression)) {
        expression = Convert.ToString(content.ContentType);
      }
      return new DebugEvaluationResult(this) {
        Id = id,
        Expression = expression,
        FullExpression = expression,
        ObjectType = objectType,
        TypeName = typeName,
        StringValue = stringValue,
        IsExpandable = isExpandable,
        IsValidResult = true,
      };
    }

    private IEvaluationResult CreateResult(string expression, Exception exception) {
      return new DebugEvaluationResult(this) {
        Expression = expression,
        FullExpression = expression,
        ExceptionText = exception.Message,
      };
    }

    /// <summary>
    /// Continues with no step arguments, unlike the three step methods below.
    /// </summary>
    public Task ResumeAsync() {
      return this.provider.ContinueAsync();
    }

    /// <summary>
    /// Each step request asks for exactly one step of its type: In here, Out and Next below.
    /// </summary>
    public Task StepIntoAsync() {
      ContinueRequest request = new ContinueRequest {
        StepType = StepType.In,
        StepCount = 1,
      };
      return this.provider.ContinueAsync(request);
    }

    public Task StepOutAsync() {
      ContinueRequest request = new ContinueRequest {
        StepType = StepType.Out,
        StepCount = 1,
      };
      return this.provider.ContinueAsync(request);
    }

    public Task StepOverAsync() {
      ContinueRequest request = new ContinueRequest {
        StepType = StepType.Next,
        StepCount = 1,
      };
      return this.provider.ContinueAsync(request);
    }

    protected override void OnConnected(IConnection connection) {
      // A new provider is created per connection, and its event handlers are attached before the
      // initial script listing starts.
      this.provider = new V8DebugProvider(connection);
      this.provider.AfterCompile += this.OnAfterCompile;
      this.provider.BreakpointBreak += this.OnBreakpointBreak;
      this.provider.ExceptionBreak += this.OnExceptionBreak;
      // Not awaited: OnConnected returns before modules are loaded, and any failure of the load is
      // only logged.
      this.LoadModulesAsync().LogExceptions(this.Logger, Category.Debug, Priority.Medium);
    }

    protected override IThread CreateThread(string name) {
      return new DebugThread(this) {Name = name};
    }

    protected override IBreakpoint CreateBreakpoint(string fileName, SourceSpan location) {
      return new DebugBreakpoint(this) {FileName = fileName, Location = location};
    }

    private void OnAfterCompile(object sender, EventArgs<AfterCompileEvent> eventArgs) {
      this.LoadModule(eventArgs.Value.Script);
    }

    private void OnBreakpointBreak(object sender, EventArgs<BreakpointBreakEvent> eventArgs) {
      this.BreakExecution(eventArgs.Value);
    }

    private void BreakExecution(BreakpointBreakEvent data) {
      // A break event with no breakpoint ids is reported as a completed step on the main thread.
      // With ids, each one that matches a registered binding breaks on that binding, and unknown
      // ids are ignored.
      if (data.Breakpoints.IsNullOrEmpty()) {
        this.RaiseStepComplete(this.MainThread);
      } else {
        foreach (int breakpointId in data.Breakpoints) {
          string id = Convert.ToString(breakpointId);
          IBreakpointBinding binding;
          if (this.TryGetBinding(id, out binding)) {
            this.BreakExecution(binding);
          }
        }
      }
    }

    /// <summary>
    /// Exception breaks are reported the same way as a completed step on the main thread.
    /// </summary>
    private void OnExceptionBreak(object sender, EventArgs<ExceptionBreakEvent> eventArgs) {
      this.RaiseStepComplete(this.MainThread);
    }

    private async Task LoadModulesAsync() {
      ResponsePacket<ScriptsResponse> response = await this.provider.GetScriptsAsync();
      // Each script from the initial listing goes through the same LoadModule path used for
      // after-compile events.
      response.Body.Scripts.ForEach(this.LoadModule);
    }

    private void LoadModule(ScriptDescriptor descriptor) {
      string fileName;
      // Scripts whose names cannot be mapped to a project file are never registered, so
      // breakpoints and frames in them cannot be resolved.
      if (this.TryMapFilePath(descriptor.Name, out fileName)) {
        string id = Convert.ToString(descriptor.Id);
        string shortName = System.IO.Path.GetFileName(fileName);
        // A load order is taken only for scripts that map, so numbers are consumed by registered
        // modules alone.
        int loadOrder = this.GetNextLoadOrder();
        DebugModule module = new DebugModule(this) {
          Id = id,
          FullName = fileName,
          ShortName = shortName,
          LoadOrder = loadOrder,
        };
        this.RegisterModule(module);
      }
    }
  }
}
