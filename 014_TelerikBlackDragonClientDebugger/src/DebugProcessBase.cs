/*
 * Runs a local executable as a debugged process and, while it runs, reports its life to listeners
 * as events: loaded, threads, modules, breakpoint bindings, hits and exit. Start launches the
 * process, creates the main thread and then connects to the remote debuggable in the background;
 * the subclass takes over in OnConnected and reports what it finds through the protected
 * Register/Unregister helpers. Breakpoints wait in a pending list until a module with the same
 * file name registers, and leave it once a binding is registered. Script URLs are turned into
 * local files under the working path, and TypeScript files are mapped through their ".js.map"
 * source maps. Terminate tears everything down from any of the three exit paths.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    /// <summary>
    /// Subclasses supply the thread and breakpoint objects and the protocol work after connecting;
    /// this base keeps the shared bookkeeping and the event raising.
    /// </summary>
    internal abstract class DebugProcessBase : IProcess, IPartImportsSatisfiedNotification
    {
        #region ProcessLoaded event

        public event EventHandler ProcessLoaded;

        #endregion

        #region ProcessExited event

        public event EventHandler<EventArgs<int>> ProcessExited;

        #endregion

        #region ModuleLoaded event

        public event EventHandler<EventArgs<IModule>> ModuleLoaded;

        #endregion

        #region ModulesUnloaded event

        public event EventHandler ModulesUnloaded;

        #endregion

        #region BreakpointBound event

        public event EventHandler<EventArgs<IBreakpointBinding>> BreakpointBound;

        #endregion

        #region BreakpointUnbound event

        public event EventHandler<EventArgs<IBreakpointBinding>> BreakpointUnbound;

        #endregion

        #region BreakpointBindFailure event

        public event EventHandler<EventArgs<IBreakpoint>> BreakpointBindFailure;

        #endregion

        #region BreakpointHit event

        public event EventHandler<EventArgs<IBreakpointBinding>> BreakpointHit;

        #endregion

        #region ThreadCreated event

        public event EventHandler<EventArgs<IThread>> ThreadCreated;

        #endregion

        #region ThreadExited event

        public event EventHandler<EventArgs<IThread>> ThreadExited;

        #endregion

        #region StepComplete event

        public event EventHandler<EventArgs<IThread>> StepComplete;

        #endregion

        /// <summary>
        /// Breakpoints not yet bound, guarded by locking the list itself; RegisterBinding removes a
        /// breakpoint from here once it is bound.
        /// </summary>
        private readonly List<IBreakpoint> breakpoints;
        /// <summary>
        /// Modules keyed by module Id; a second module with the same Id is ignored by
        /// RegisterModule.
        /// </summary>
        private readonly ConcurrentDictionary<string, IModule> modules;
        private readonly ConcurrentDictionary<string, IBreakpointBinding> bindings;
        private IRemoteDebuggable debuggable;
        private IConnection connection;
        private Process process;
        /// <summary>
        /// Working directory passed to Start; every local path from TryMapRelativePath is combined
        /// with it.
        /// </summary>
        private string basePath;
        /// <summary>
        /// Stays null until TryInferFilePath finds a first script that exists locally; after that
        /// it is the prefix stripped from every script URL.
        /// </summary>
        private string baseUrl;
        /// <summary>
        /// Starts at 0, so the first GetNextLoadOrder call returns 1.
        /// </summary>
        private int loadOrder;

        protected DebugProcessBase(IRemoteDebuggable debuggable)
        {
            this.debuggable = debuggable;

            this.breakpoints = new List<IBreakpoint>();
            this.modules = new ConcurrentDictionary<string, IModule>();
            this.bindings = new ConcurrentDictionary<string, IBreakpointBinding>();
        }

        public int Id { get; private set; }

        public int ExitCode { get; private set; }

        public bool HasExited { get; private set; }

        /// <summary>
        /// Set in Start; BreakExecution resumes it and Terminate reports it as exited.
        /// </summary>
        protected IThread MainThread { get; private set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ISourceMapRegistry SourceMapRegistry { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// Runs after the imported properties are set, so SourceMapRegistry is available here.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.SourceMapRegistry.ClearCache();
        }

        /// <summary>
        /// Returns true as soon as the process has started, before the debugger connection exists.
        /// Listeners get ProcessLoaded and then ThreadCreated for the main thread. If Process.Start
        /// returns false, nothing is raised and no connection is tried.
        /// </summary>
        public bool Start(string fileName, string workPath)
        {
            this.basePath = workPath;

            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = fileName,
                WorkingDirectory = workPath,
                CreateNoWindow = true,
                UseShellExecute = false,
            };

            this.process = new Process();
            this.process.StartInfo = startInfo;
            // Without this, Process never raises Exited, and a process that ends by itself would
            // not reach Terminate.
            this.process.EnableRaisingEvents = true;
            this.process.Exited += this.OnProcessExited;

            if (this.process.Start())
            {
                this.Id = this.process.Id;
                this.RaiseProcessLoaded();

                this.MainThread = this.CreateThread("Main");
                this.RaiseThreadCreated(this.MainThread);

                // Not awaited. ConnectAsync catches its own failures; LogExceptions covers
                // anything that still escapes the task.
                this.ConnectAsync().LogExceptions(this.Logger);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Hooks Closed and Faulted before calling OnConnected, so a connection lost during the
        /// subclass's setup still ends the session. If any step throws, the exception is logged and
        /// the process is killed through Terminate(true).
        /// </summary>
        private async Task ConnectAsync()
        {
            try
            {
                this.connection = await this.debuggable.BeginDebuggingAsync(DebuggerType.Integrated);
                this.connection.Closed += this.OnConnectionClosed;
                this.connection.Faulted += this.OnConnectionFaulted;

                this.OnConnected(this.connection);
            }
            catch (Exception e)
            {
                this.Logger.LogException(e);
                this.Terminate(true);
            }
        }

        /// <summary>
        /// Can be reached from connection Closed, connection Faulted, process Exited or a failed
        /// connect. Each resource is released and set to null, and the events are raised only
        /// inside the process block, so a second call raises nothing. killProcess is true when the
        /// debugger side ended and false when the process ended by itself.
        /// </summary>
        public void Terminate(bool killProcess)
        {
            if (this.connection != null)
            {
                this.connection.Closed -= this.OnConnectionClosed;
                this.connection.Faulted -= this.OnConnectionFaulted;
                this.connection.Dispose();
                this.connection = null;
            }

            if (this.debuggable != null)
            {
                this.debuggable.Dispose();
                this.debuggable = null;
            }

            if (this.process != null)
            {
                // Unhooked before Kill, so the kill does not raise Exited and call Terminate again
                // from OnProcessExited.
                this.process.Exited -= this.OnProcessExited;

                if (killProcess)
                {
                    // Kill only starts the ending; the exit code can be read once it is done.
                    this.process.Kill();
                    this.process.WaitForExit();
                }

                // Save flags, to avoid ObjectDisposedException; a process only detached from
                // still runs and has no exit code yet.
                this.HasExited = this.process.HasExited;
                this.ExitCode = this.HasExited ? this.process.ExitCode : 0;

                this.process.Close();
                this.process = null;

                // Raised after the process is closed, in this order: modules unloaded, main thread
                // exited, process exited with the saved code.
                this.RaiseModulesUnloaded();
                this.RaiseThreadExited(this.MainThread);
                this.RaiseProcessExited(this.ExitCode);
            }
        }

        #region OnConnectionClosed handler

        private void OnConnectionClosed(object sender, EventArgs eventArgs)
        {
            this.Terminate(true);
        }

        #endregion

        #region OnConnectionFaulted handler

        private void OnConnectionFaulted(object sender, EventArgs<Exception> eventArgs)
        {
            this.Logger.LogException(eventArgs.Value);
            this.Terminate(true);
        }

        #endregion

        #region OnProcessExited handler

        /// <summary>
        /// The process already ended, so nothing is killed; the connection and debuggable are still
        /// released.
        /// </summary>
        private void OnProcessExited(object sender, EventArgs eventArgs)
        {
            this.Terminate(false);
        }

        #endregion

        #region RaiseProcessLoaded method

        private void RaiseProcessLoaded()
        {
            EventHelper.RaiseEvent(this, this.ProcessLoaded);
        }

        #endregion

        #region RaiseProcessExited method

        private void RaiseProcessExited(int exitCode)
        {
            EventHelper.RaiseEvent(this, this.ProcessExited, () => new EventArgs<int>(exitCode));
        }

        #endregion

        #region RaiseModuleLoaded method

        private void RaiseModuleLoaded(IModule module)
        {
            EventHelper.RaiseEvent(this, this.ModuleLoaded, () => new EventArgs<IModule>(module));
        }

        #endregion

        #region RaiseModulesUnloaded method

        private void RaiseModulesUnloaded()
        {
            EventHelper.RaiseEvent(this, this.ModulesUnloaded);
        }

        #endregion

        #region RaiseThreadCreated method

        private void RaiseThreadCreated(IThread thread)
        {
            EventHelper.RaiseEvent(this, this.ThreadCreated, () => new EventArgs<IThread>(thread));
        }

        #endregion

        #region RaiseThreadExited method

        private void RaiseThreadExited(IThread thread)
        {
            EventHelper.RaiseEvent(this, this.ThreadExited, () => new EventArgs<IThread>(thread));
        }

        #endregion

        #region RaiseStepComplete method

        protected void RaiseStepComplete(IThread thread)
        {
            EventHelper.RaiseEvent(this, this.StepComplete, () => new EventArgs<IThread>(thread));
        }

        #endregion

        #region RaiseBreakpointBound method

        private void RaiseBreakpointBound(IBreakpointBinding binding)
        {
            EventHelper.RaiseEvent(this, this.BreakpointBound, () => new EventArgs<IBreakpointBinding>(binding));
        }

        #endregion

        #region RaiseBreakpointUnbound method

        private void RaiseBreakpointUnbound(IBreakpointBinding binding)
        {
            EventHelper.RaiseEvent(this, this.BreakpointUnbound, () => new EventArgs<IBreakpointBinding>(binding));
        }

        #endregion

        #region RaiseBreakpointBindFailure method

        protected void RaiseBreakpointBindFailure(IBreakpoint breakpoint)
        {
            EventHelper.RaiseEvent(this, this.BreakpointBindFailure, () => new EventArgs<IBreakpoint>(breakpoint));
        }

        #endregion

        #region RaiseBreakpointHit method

        private void RaiseBreakpointHit(IBreakpointBinding binding)
        {
            EventHelper.RaiseEvent(this, this.BreakpointHit, () => new EventArgs<IBreakpointBinding>(binding));
        }

        #endregion

        /// <summary>
        /// The requested position is moved to a valid line span first. The breakpoint is not bound
        /// here; it waits in the pending list until a module with this file name is registered.
        /// </summary>
        public IBreakpoint AddBreakpoint(string fileName, SourcePosition position)
        {
            SourceSpan span = LanguageHelper.GetValidLineSpan(fileName, position);
            IBreakpoint breakpoint = this.CreateBreakpoint(fileName, span);

            this.RegisterBreakpoint(breakpoint);
            return breakpoint;
        }

        protected abstract IThread CreateThread(string name);

        protected abstract void OnConnected(IConnection connection);

        protected abstract IBreakpoint CreateBreakpoint(string fileName, SourceSpan location);

        /// <summary>
        /// Locked because RebindBreakpoints reads the list and RegisterBinding removes from it, and
        /// these can run on other threads.
        /// </summary>
        private void RegisterBreakpoint(IBreakpoint breakpoint)
        {
            lock (this.breakpoints)
            {
                this.breakpoints.Add(breakpoint);
            }
        }

        private void UnregisterBreakpoint(IBreakpoint breakpoint)
        {
            lock (this.breakpoints)
            {
                this.breakpoints.Remove(breakpoint);
            }
        }

        /// <summary>
        /// Matches pending breakpoints to the module by file name against FullName, ignoring case.
        /// FindAll copies the matches under the lock, so BindAsync runs outside it and a breakpoint
        /// removed by RegisterBinding during the loop does not disturb it. The BindAsync tasks are
        /// not awaited.
        /// </summary>
        private void RebindBreakpoints(IModule module)
        {
            IEnumerable<IBreakpoint> collection;
            lock (this.breakpoints)
            {
                collection = this.breakpoints.FindAll(breakpoint => breakpoint.FileName.EqualsOrdinalIgnoreCase(module.FullName));
            }

            collection.ForEach(breakpoint =>
                {
                    breakpoint.BindAsync();
                });
        }

        /// <summary>
        /// Interlocked gives each concurrent caller its own value: 1, 2, 3 and so on.
        /// </summary>
        protected int GetNextLoadOrder()
        {
            return Interlocked.Increment(ref this.loadOrder);
        }

        protected bool TryGetModule(string id, out IModule module)
        {
            return this.modules.TryGetValue(id, out module);
        }

        /// <summary>
        /// Linear scan over all modules. If several share the FullName, which one is returned
        /// depends on the dictionary's enumeration order.
        /// </summary>
        protected bool TryMapModule(string fileName, out IModule module)
        {
            module = this.modules.Values.FirstOrDefault(item => item.FullName.EqualsOrdinalIgnoreCase(fileName));
            return module != null;
        }

        /// <summary>
        /// A duplicate Id makes TryAdd fail, so there is no ModuleLoaded event and no second bind
        /// attempt.
        /// </summary>
        protected void RegisterModule(IModule module)
        {
            if (this.modules.TryAdd(module.Id, module))
            {
                this.RaiseModuleLoaded(module);
                this.RebindBreakpoints(module);
            }
        }

        protected bool TryGetBinding(string id, out IBreakpointBinding binding)
        {
            return this.bindings.TryGetValue(id, out binding);
        }

        /// <summary>
        /// Once bound, the breakpoint leaves the pending list, so later module loads do not bind it
        /// again. A duplicate binding Id does nothing.
        /// </summary>
        protected void RegisterBinding(IBreakpointBinding binding)
        {
            if (this.bindings.TryAdd(binding.Id, binding))
            {
                this.RaiseBreakpointBound(binding);
                this.UnregisterBreakpoint(binding.Breakpoint);
            }
        }

        /// <summary>
        /// TryRemove overwrites the argument with the stored instance, so the Unbound event carries
        /// the object that was registered.
        /// </summary>
        protected void UnregisterBinding(IBreakpointBinding binding)
        {
            if (this.bindings.TryRemove(binding.Id, out binding))
            {
                this.RaiseBreakpointUnbound(binding);
            }
        }

        /// <summary>
        /// When ProcessHit returns false, no BreakpointHit is raised and the main thread is resumed
        /// without awaiting.
        /// </summary>
        protected void BreakExecution(IBreakpointBinding binding)
        {
            if (binding.ProcessHit())
            {
                this.RaiseBreakpointHit(binding);
            }
            else
            {
                this.MainThread.ResumeAsync();
            }
        }

        /// <summary>
        /// Maps a generated position to the original source for ".ts" files. Any other file, or one
        /// without a registered map, returns true with the position unchanged. A failed lookup in
        /// an existing map returns false.
        /// </summary>
        protected bool TryMapToProject(string fileName, SourcePosition origin, out SourcePosition result)
        {
            SourceMapFile sourceMap;
            if (this.TryGetSourceMap(fileName, out sourceMap) == true)
            {
                return sourceMap.TryMapGeneratedToOriginalSource(origin, out result);
            }

            result = origin;
            return true;
        }

        /// <summary>
        /// Same as TryMapToProject but in the other direction: from the original source to the
        /// generated code the device runs.
        /// </summary>
        protected bool TryMapToDevice(string fileName, SourcePosition origin, out SourcePosition result)
        {
            SourceMapFile sourceMap;
            if (this.TryGetSourceMap(fileName, out sourceMap) == true)
            {
                return sourceMap.TryMapOriginalToGeneratedSource(origin, out result);
            }

            result = origin;
            return true;
        }

        /// <summary>
        /// Only ".ts" files have a map. The map path swaps the extension, so "www\app.ts" looks up
        /// "www\app.js.map" in the registry.
        /// </summary>
        private bool TryGetSourceMap(string fileName, out SourceMapFile sourceMap)
        {
            string extension = Path.GetExtension(fileName);
            if (extension.EqualsOrdinalIgnoreCase(".ts") == true)
            {
                string sourceMapPath = Path.ChangeExtension(fileName, ".js.map");
                return this.SourceMapRegistry.TryGetSourceMap(sourceMapPath, out sourceMap);
            }

            sourceMap = null;
            return false;
        }

        protected bool TryMapFilePath(string scriptUrl, out string filePath)
        {
            if (string.IsNullOrEmpty(scriptUrl) == false)
            {
                if (string.IsNullOrEmpty(this.baseUrl))
                {
                    return this.TryInferFilePath(scriptUrl, out filePath);
                }

                if (scriptUrl.StartsWith(this.baseUrl) == true)
                {
                    scriptUrl = scriptUrl.Substring(this.baseUrl.Length);
                }

                string relativePath = this.GetRelativePath(scriptUrl);
                return this.TryMapRelativePath(relativePath, out filePath);
            }

            filePath = null;
            return false;
        }

        private bool TryInferFilePath(string scriptUrl, out string filePath)
        {
            string relativePath = this.GetRelativePath(scriptUrl);

            char separator = Path.DirectorySeparatorChar;
            while (string.IsNullOrEmpty(relativePath) == false)
            {
                if (this.TryMapRelativePath(relativePath, out filePath) == true)
                {
                    // The base URL ends before the URL's last path segments, one per segment of
                    // the relative path. Counted by segments, as a query or an escaped character
                    // makes the URL longer than the local path.
                    int index = Uri.IsWellFormedUriString(scriptUrl, UriKind.Absolute) ? scriptUrl.IndexOfAny(new[] { '?', '#' }) : -1;
                    index = index < 0 ? scriptUrl.Length : index;
                    foreach (string segment in relativePath.Split(separator))
                    {
                        // Each search starts one character before the slash found last, so every
                        // segment moves back exactly one separator.
                        index = scriptUrl.LastIndexOfAny(new[] { '/', '\\' }, index - 1);
                    }

                    this.baseUrl = scriptUrl.Remove(index + 1);
                    return true;
                }
                else
                {
                    int fromIndex = relativePath.IndexOf(separator);
                    if (fromIndex < 0)
                    {
                        break;
                    }
                    else
                    {
                        relativePath = relativePath.Substring(fromIndex + 1);
                    }
                }
            }

            filePath = null;
            return false;
        }

        /// <summary>
        /// A ".js" script is mapped to a sibling ".ts" file when one exists, because that is the
        /// file TryGetSourceMap can map. For example, "js\a.js" checks basePath\js\a.ts first and
        /// then basePath\js\a.js. If neither exists, the result is false.
        /// </summary>
        private bool TryMapRelativePath(string relativePath, out string filePath)
        {
            string path = Path.Combine(this.basePath, relativePath);
            string extension = Path.GetExtension(relativePath);
            if (extension.EqualsOrdinalIgnoreCase(".js") == true)
            {
                string tsPath = Path.ChangeExtension(path, ".ts");
                if (this.FileSystemHelper.FileExists(tsPath) == true)
                {
                    filePath = tsPath;
                    return true;
                }
            }

            if (this.FileSystemHelper.FileExists(path) == true)
            {
                filePath = path;
                return true;
            }

            filePath = null;
            return false;
        }

        private string GetRelativePath(string scriptUrl)
        {
            string result = scriptUrl;

            if (Uri.IsWellFormedUriString(scriptUrl, UriKind.Absolute))
            {
                Uri uri = new Uri(scriptUrl, UriKind.Absolute);
                result = uri.LocalPath;
            }

            char dirSeparator = Path.DirectorySeparatorChar;
            char altDirSeparator = Path.AltDirectorySeparatorChar;
            return result.TrimStart(new[] { altDirSeparator, dirSeparator }).Replace(altDirSeparator, dirSeparator);
        }
    }
}
