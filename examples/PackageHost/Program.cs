using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Threading;
using Castle.DynamicProxy;
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.BlackDragon.Client;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace PackageHost
{
    /// <summary>
    /// Does what Visual Studio does when it loads the package: on its UI thread (an STA thread
    /// with a dispatcher), it creates the package from its registered class, sites it with the
    /// shell's service provider, which makes the package initialize, and closes it at the end.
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

            var proxies = new ProxyGenerator();
            var dte = proxies.CreateInterfaceProxyWithoutTarget<DTE>(new Answers
            {
                { "get_Version", a => ideVersion },
                { "get_Edition", a => "Community" },
            });
            var shell = proxies.CreateInterfaceProxyWithoutTarget<IVsShell>(new Answers
            {
                // The shell has finished starting (it is no longer a "zombie").
                { "GetProperty", a => { a[1] = false; return VSConstants.S_OK; } },
            });
            var site = new HostServiceProvider
            {
                { typeof(DTE).GUID, dte },
                { typeof(SVsShell).GUID, shell },
            };

            // The host knows the package by the class name that its registration names.
            var package = (ISelnoRex)Activator.CreateInstance(Type.GetType(PackageClass, true));
            package.Initialized += (s, e) => Console.WriteLine("Initialized: parts composed from " + package.ExtensionRootFolder);
            package.VsInitialized += (s, e) => Console.WriteLine("VsInitialized");
            ErrorHandler.ThrowOnFailure(((IVsPackage)package).SetSite(site));
            ((IVsPackage)package).Close();
            return 0;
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
