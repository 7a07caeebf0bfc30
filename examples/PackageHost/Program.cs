using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Castle.DynamicProxy;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Threading;
using Telerik.BlackDragon.Client;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace PackageHost
{
    /// <summary>
    /// Does what Visual Studio does when it loads the package in the background: on its UI thread (an STA thread
    /// with a dispatcher), it creates the package from its registered class, sites it with the shell's service
    /// provider, has it initialize asynchronously and waits for that, and closes it at the end.
    /// </summary>
    public static class Program
    {
        private const string PackageClass = "Telerik.BlackDragon.Client.SelnoRex, Telerik.BlackDragon.SelnoRex";

        [STAThread]
        public static int Main(string[] args)
        {
            // By default the version whose parts the repository holds (README, "Visual Studio version").
            var ideVersion = args.Length > 0 ? args[0] : "14.0";
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());
            // The shell is a WPF application: the package composes it and dispatches to its thread, and hooks the
            // handle of its main window (not shown here).
            var application = new Application { MainWindow = new System.Windows.Window() };
            new WindowInteropHelper(application.MainWindow).EnsureHandle();
            // The main thread of the shell's task library: the host makes it, packages take it from the library.
#pragma warning disable VSSDK005
            var mainThread = new JoinableTaskContext();
#pragma warning restore VSSDK005

            var proxies = new ProxyGenerator();
            // The event sources the package's parts subscribe to when they are composed; no event is raised here.
            var events = proxies.CreateInterfaceProxyWithoutTarget<Events>(new Answers
            {
                { "get_DebuggerEvents", a => proxies.CreateInterfaceProxyWithoutTarget(typeof(DebuggerEvents), new Answers { { "add_OnEnterRunMode", a2 => null }, { "add_OnEnterDesignMode", a2 => null } }) },
                { "get_DocumentEvents", a => proxies.CreateInterfaceProxyWithoutTarget(typeof(DocumentEvents), new Answers { { "add_DocumentOpened", a2 => null }, { "add_DocumentClosing", a2 => null } }) },
            });
            var dte = proxies.CreateInterfaceProxyWithoutTarget(typeof(DTE), new[] { typeof(DTE2) }, new Answers
            {
                { "get_Version", a => ideVersion },
                { "get_Edition", a => "Community" },
                { "get_Events", a => events },
                // No solution is open.
                { "get_Solution", a => proxies.CreateInterfaceProxyWithoutTarget<Solution>(new Answers { { "get_IsOpen", a2 => false } }) },
            });
            var shellListeners = new Cookies();
            var shell = proxies.CreateInterfaceProxyWithoutTarget<IVsShell>(new Answers
            {
                // The shell has finished starting (it is no longer a "zombie") and is not shutting down.
                { "GetProperty", a => { a[1] = false; return VSConstants.S_OK; } },
                // The shell library follows the shell's properties once it has the global services.
                { "AdviseShellPropertyChanges", a => shellListeners.Advise(a, 0, 1) },
                // The theme's changes come as the shell's broadcasts; nothing is broadcast here.
                { "AdviseBroadcastMessages", a => shellListeners.Advise(a, 0, 1) },
            });
            // The user's settings store holds nothing here: a setting read has the default that the reader names.
            var userSettings = proxies.CreateInterfaceProxyWithoutTarget<IVsWritableSettingsStore>(new Answers
            {
                { "GetBoolOrDefault", a => { a[3] = a[2]; return VSConstants.S_OK; } },
            });
            // The UI factories that packages register, by GUID.
            var uiFactories = new Dictionary<Guid, object>();
            // The output window: each pane writes to the standard output, after its name.
            var panes = new Dictionary<Guid, IVsOutputWindowPane>();
            var outputWindow = proxies.CreateInterfaceProxyWithoutTarget<IVsOutputWindow>(new Answers
            {
                {
                    "CreatePane", a =>
                    {
                        var name = (string)a[1];
                        panes[(Guid)a[0]] = proxies.CreateInterfaceProxyWithoutTarget<IVsOutputWindowPane>(new Answers
                        {
                            { "SetName", a2 => { name = (string)a2[0]; return VSConstants.S_OK; } },
                            { "Activate", a2 => VSConstants.S_OK },
                            { "OutputString", a2 => { Console.Write("[{0}] {1}", name, a2[0]); return VSConstants.S_OK; } },
                        });
                        return VSConstants.S_OK;
                    }
                },
                { "GetPane", a => { a[1] = panes.TryGetValue((Guid)a[0], out var pane) ? pane : null; return pane != null ? VSConstants.S_OK : VSConstants.E_FAIL; } },
            });
            // The tool windows' frames: each keeps its properties and says when it is shown. The themed colours are
            // plain: black on white.
            var uiShell = proxies.CreateInterfaceProxyWithoutTarget(typeof(IVsUIShell), new[] { typeof(IVsUIShell5) }, new Answers
            {
                { "GetThemedColor", a => (uint)a[2] == (uint)__THEMEDCOLORTYPE.TCT_Foreground ? 0xFF000000u : 0xFFFFFFFFu },
                {
                    "CreateToolWindow", a =>
                    {
                        var caption = (string)a[7];
                        var properties = new Dictionary<int, object>();
                        var listeners = new Cookies();
                        a[9] = proxies.CreateInterfaceProxyWithoutTarget(typeof(IVsWindowFrame), new[] { typeof(IVsWindowFrame2) }, new Answers
                        {
                            { "Advise", a2 => listeners.Advise(a2, 0, 1) },
                            { "Unadvise", a2 => listeners.Unadvise(a2[0]) },
                            { "SetProperty", a2 => { properties[(int)a2[0]] = a2[1]; return VSConstants.S_OK; } },
                            { "GetProperty", a2 => { a2[1] = properties.TryGetValue((int)a2[0], out var value) ? value : null; return VSConstants.S_OK; } },
                            { "Show", a2 => { Console.WriteLine("Tool window shown: " + caption); return VSConstants.S_OK; } },
                        });
                        return VSConstants.S_OK;
                    }
                },
            });
            var site = new HostServiceProvider
            {
                { typeof(DTE).GUID, dte },
                { typeof(SVsShell).GUID, shell },
                { typeof(SVsUIShell).GUID, uiShell },
                { typeof(SVsOutputWindow).GUID, outputWindow },
                { typeof(SVsTaskSchedulerService).GUID, TaskLibrary(proxies, mainThread) },
                // The shell library's log: its entries go to the standard error stream.
                { typeof(SVsActivityLog).GUID, proxies.CreateInterfaceProxyWithoutTarget<IVsActivityLog>(new Answers { { "LogEntry", a => { Console.Error.WriteLine("{0}: {1}", a[1], a[2]); return VSConstants.S_OK; } } }) },
                {
                    typeof(SVsSettingsManager).GUID, proxies.CreateInterfaceProxyWithoutTarget<IVsSettingsManager>(new Answers
                    {
                        { "GetWritableSettingsStore", a => { a[1] = userSettings; return VSConstants.S_OK; } },
                        { "GetReadOnlySettingsStore", a => { a[1] = userSettings; return VSConstants.S_OK; } },
                    })
                },
                // The listeners to the solution, to its builds and to the selection, and the project types that packages
                // register; nothing is opened, built or selected here.
                { typeof(SVsSolution).GUID, Keeping<IVsSolution>(proxies, "AdviseSolutionEvents", "UnadviseSolutionEvents", 0, 1) },
                { typeof(SVsSolutionBuildManager).GUID, Keeping<IVsSolutionBuildManager>(proxies, "AdviseUpdateSolutionEvents", "UnadviseUpdateSolutionEvents", 0, 1) },
                { typeof(SVsShellMonitorSelection).GUID, Keeping<IVsMonitorSelection>(proxies, "AdviseSelectionEvents", "UnadviseSelectionEvents", 0, 1) },
                { typeof(SVsRegisterProjectTypes).GUID, Keeping<IVsRegisterProjectTypes>(proxies, "RegisterProjectType", "UnregisterProjectType", 1, 2) },
                { typeof(SVsUIFactory).GUID, proxies.CreateInterfaceProxyWithoutTarget<IVsRegisterUIFactories>(new Answers { { "RegisterUIFactory", a => { uiFactories[(Guid)a[0]] = a[1]; return VSConstants.S_OK; } } }) },
            };

            // The shell's services are the process's global services before any package is created (Visual Studio
            // hands them out through its message filter).
            ServiceProvider.CreateFromSetSite(site);

            // The host knows the package by the class name that its registration names.
            var package = (ISelnoRex)Activator.CreateInstance(Type.GetType(PackageClass, true));
            package.Initialized += (s, e) => Console.WriteLine("Initialized: parts composed from " + package.ExtensionRootFolder);
            package.VsInitialized += (s, e) => Console.WriteLine("VsInitialized");
            package.Disposing += (s, e) => Console.WriteLine("Disposing");
            ErrorHandler.ThrowOnFailure(((IVsPackage)package).SetSite(site));
            // A package that allows background loading is initialized through its asynchronous start.
            ((IAsyncLoadablePackageInitialize)package).Initialize(null, null, null).GetResult();
            // VsInitialized is raised: the shell runs the work the package posted to its thread meanwhile (the start
            // page's frame), as its message loop would, before it closes the package. The USB listener's hook on the
            // main window waits in the package's joinable work, which closing the package joins.
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
            ((IVsPackage)package).Close();
            return 0;
        }

        /// <summary>
        /// The shell's task library as the asynchronous start uses it: the main thread's context, and completion sources
        /// whose task runs its continuations when it is completed and, waited on, joins the work it stands for, so
        /// that the steps of that work that need the main thread run meanwhile.
        /// </summary>
        private static object TaskLibrary(ProxyGenerator proxies, JoinableTaskContext mainThread)
        {
            var onMainThread = TaskScheduler.FromCurrentSynchronizationContext();
            return proxies.CreateInterfaceProxyWithoutTarget(typeof(IVsTaskSchedulerService), new[] { typeof(IVsTaskSchedulerService2) }, new Answers
            {
                { "GetAsyncTaskContext", a => mainThread },
                { "GetTaskScheduler", a => (VsTaskRunContext)(uint)a[0] == VsTaskRunContext.BackgroundThread || (VsTaskRunContext)(uint)a[0] == VsTaskRunContext.BackgroundThreadLowIOPriority ? TaskScheduler.Default : onMainThread },
                {
                    "CreateTaskCompletionSource", a =>
                    {
                        var completion = new TaskCompletionSource<object>();
                        JoinableTask work = null;
                        IVsTask task = null;
                        task = (IVsTask)proxies.CreateInterfaceProxyWithoutTarget(typeof(IVsTask), new[] { typeof(IVsTaskJoinableTask), typeof(IVsTaskEvents) }, new Answers
                        {
                            { "AssociateJoinableTask", a2 => work = (JoinableTask)a2[0] },
                            { "get_CancellationToken", a2 => CancellationToken.None },
                            // Nothing marks the task as blocking: waiting joins its work.
                            { "add_OnMarkedAsBlocking", a2 => null },
                            { "remove_OnMarkedAsBlocking", a2 => null },
                            { "remove_OnBlockingWaitEnd", a2 => null },
                            { "ContinueWith", a2 => { completion.Task.ContinueWith(t => ((IVsTaskBody)a2[1]).DoWork(task, 0, null, out _)); return null; } },
                            {
                                "GetResult", a2 => mainThread.Factory.Run(async () =>
                                {
                                    await (work?.JoinAsync() ?? Task.CompletedTask);
                                    return await completion.Task;
                                })
                            },
                        });
                        return proxies.CreateInterfaceProxyWithoutTarget<IVsTaskCompletionSource>(new Answers
                        {
                            { "get_Task", a2 => task },
                            { "SetResult", a2 => completion.TrySetResult(a2[0]) },
                            { "SetFaulted", a2 => completion.TrySetException(Marshal.GetExceptionForHR((int)a2[0])) },
                            { "SetCanceled", a2 => completion.TrySetCanceled() },
                        });
                    }
                },
            });
        }

        /// <summary>
        /// A service that only keeps what it is given (listeners or registrations) until they are taken back.
        /// </summary>
        private static TService Keeping<TService>(ProxyGenerator proxies, string advise, string unadvise, int item, int cookie)
            where TService : class
        {
            var kept = new Cookies();
            return proxies.CreateInterfaceProxyWithoutTarget<TService>(new Answers
            {
                { advise, a => kept.Advise(a, item, cookie) },
                { unadvise, a => kept.Unadvise(a[0]) },
            });
        }

        /// <summary>
        /// The shell's service provider: hands out the services it holds by their GUID.
        /// </summary>
        private class HostServiceProvider : Dictionary<Guid, object>, IOleServiceProvider
        {
            public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
            {
                ppvObject = IntPtr.Zero;
                object service;
                if (!this.TryGetValue(guidService, out service))
                {
                    return VSConstants.E_NOINTERFACE;
                }

                var unknown = Marshal.GetIUnknownForObject(service);
                try
                {
                    return Marshal.QueryInterface(unknown, ref riid, out ppvObject);
                }
                finally
                {
                    Marshal.Release(unknown);
                }
            }
        }

        /// <summary>
        /// What a service keeps of the listeners (or registrations) it is given, by the cookie it hands out for each.
        /// </summary>
        private class Cookies : Dictionary<uint, object>
        {
            private uint last;

            /// <summary>
            /// Keeps the call's argument at the index item, and answers the cookie at the index cookie.
            /// </summary>
            public int Advise(object[] arguments, int item, int cookie)
            {
                arguments[cookie] = ++this.last;
                this.Add(this.last, arguments[item]);
                return VSConstants.S_OK;
            }

            public int Unadvise(object cookie)
            {
                return this.Remove((uint)cookie) ? VSConstants.S_OK : VSConstants.E_INVALIDARG;
            }
        }

        /// <summary>
        /// Answers a call by the method's name; the calls the package does not make are not answered.
        /// </summary>
        private class Answers : Dictionary<string, Func<object[], object>>, IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                Func<object[], object> answer;
                if (!this.TryGetValue(invocation.Method.Name, out answer))
                {
                    throw new NotSupportedException(invocation.Method.Name);
                }

                var arguments = invocation.Arguments;
                invocation.ReturnValue = answer(arguments);
                for (var i = 0; i < arguments.Length; i++)
                {
                    invocation.SetArgumentValue(i, arguments[i]);
                }
            }
        }
    }
}
