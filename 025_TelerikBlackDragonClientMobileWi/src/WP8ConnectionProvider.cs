/*
 * Finds the Windows Phone deployment platform and opens device or emulator connections on
 * background tasks. The static constructor tries the supported interop assemblies newest first,
 * records the first that loads and its SDK version, and logs the outcome. The first connection
 * request builds a shared DatastoreManager. When the loaded assembly differs from the referenced
 * one, an assembly-resolve redirect is in effect only while that manager is built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
    static class WP8ConnectionProvider
    {
        /// <summary>
        /// Platform ID that GetPlatform looks up in the datastore.
        /// </summary>
        private const string WP8PlatformGuid = "7E6B29E6-AAE1-41dc-9849-049507CBA2B0";

        /// <summary>
        /// Connection ID requested for a physical device, as opposed to the emulator connections.
        /// </summary>
        private const string RealDevicePlatformGuid = "30F105C9-681E-420b-A277-7C086EAD8A4E";

        /// <summary>
        /// Compared with the loaded assembly name to decide whether the resolve redirect is needed.
        /// </summary>
        private const string ConnectivityInteropReferencedAssembly = "Microsoft.VisualStudio.DeviceConnectivity.Interop.11.0, Version=12.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";

        /// <summary>
        /// Order matters: 8.1 is tried before 8.0, and the first assembly that loads wins.
        /// </summary>
        private static readonly Tuple<Version, string>[] supportedSdkVersions =
            new[]
            {
                // WP v8.1
                Tuple.Create(WPConstants.WPVersion81, ConnectivityInteropReferencedAssembly),

                // WP v8.0
                Tuple.Create(
                    WPConstants.WPVersion8,
                    "Microsoft.VisualStudio.DeviceConnectivity.Interop.11.0, Version=11.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"),
            };

        private static string loadedInteropAssembly;

        private static Connectivity.DatastoreManager datastoreManager;

        /// <summary>
        /// Runs once, before any member is used, so IsWP8InteropAssemblyInGac and LoadedSdkVersion
        /// are set before any connection request.
        /// </summary>
        static WP8ConnectionProvider()
        {
            IsWP8InteropAssemblyInGac = TryLoadInteropAssembly();

            LogWP8SdkState();
        }

        public static bool IsWP8InteropAssemblyInGac { get; private set; }

        public static Version LoadedSdkVersion { get; private set; }

        /// <summary>
        /// The datastore and COM work runs on a thread-pool task, and its exceptions are delivered
        /// through the returned task.
        /// </summary>
        public static Task<Connectivity.WP8Connection> GetDeviceConnection()
        {
            return
                Task.Run(() =>
                    {
                        var platform = GetPlatform();

                        return platform.GetConnection(RealDevicePlatformGuid);
                    });
        }

        public static Task<IEnumerable<Connectivity.WP8Connection>> GetEmulatorConnections()
        {
            return
                Task.Run(() =>
                    {
                        var platform = GetPlatform();

                        return platform.GetEmulatorConnections();
                    });
        }

        /// <summary>
        /// Any load failure moves on to the next candidate. The break after a success stops the
        /// loop, so the earlier entry's name and version are kept.
        /// </summary>
        private static bool TryLoadInteropAssembly()
        {
            string assemblyName;
            bool isAssemblyFound = false;
            foreach (var sdkVersion in supportedSdkVersions)
            {
                try
                {
                    assemblyName = sdkVersion.Item2;
                    Assembly.Load(assemblyName);
                    loadedInteropAssembly = assemblyName;
                    LoadedSdkVersion = sdkVersion.Item1;
                    isAssemblyFound = true;
                }
                catch
                {
                    continue;
                }

                break;
            }

            return isAssemblyFound;
        }

        /// <summary>
        /// Without a loaded interop assembly, the method fails fast with SdkNotInstalledException.
        /// Otherwise it creates the datastore manager on first call and reuses it afterwards.
        /// </summary>
        private static Connectivity.DeploymentPlatform GetPlatform()
        {
            if (!IsWP8InteropAssemblyInGac)
            {
                throw new Connectivity.SdkNotInstalledException();
            }
            if (datastoreManager == null)
            {
                InitializeDatastoreManager();
            }

            return datastoreManager.GetPlatform(WP8PlatformGuid);
        }

        private static void InitializeDatastoreManager()
        {
            // With the 8.0 assembly loaded, requests for the referenced interop name are
            // redirected to it. The handler is removed in finally, so the redirect covers only the
            // manager's construction.
            if (ConnectivityInteropReferencedAssembly != loadedInteropAssembly)
            {
                try
                {
                    AppDomain.CurrentDomain.AssemblyResolve += ResolveDeviceConnectivityAssembly;

                    datastoreManager = new Connectivity.DatastoreManager((uint)CultureInfo.CurrentCulture.LCID);
                }
                finally
                {
                    AppDomain.CurrentDomain.AssemblyResolve -= ResolveDeviceConnectivityAssembly;
                }
            }
            else
            {
                datastoreManager = new Connectivity.DatastoreManager((uint)CultureInfo.CurrentCulture.LCID);
            }
        }

        /// <summary>
        /// Name matching is by substring, so any version of the interop assembly maps to the loaded
        /// one. Returning null for other names leaves normal resolution failure in place.
        /// </summary>
        private static Assembly ResolveDeviceConnectivityAssembly(object sender, ResolveEventArgs args)
        {
            if (args.Name.Contains("Microsoft.VisualStudio.DeviceConnectivity.Interop.11.0"))
            {
                return Assembly.Load(loadedInteropAssembly);
            }

            return null;
        }

        private static void LogWP8SdkState()
        {
            ILogger logger;
            // Nothing is logged when no ILogger is registered with the service locator.
            if (ServiceLocator.Current.TryGetInstance(out logger))
            {
                if (IsWP8InteropAssemblyInGac)
                {
                    logger.LogMessage(
                        "The Windows Phone SDK is installed on this system. You can build and deploy Windows Phone applications on devices.");
                }
                else
                {
                    logger.LogMessage(
                        "The Windows Phone SDK is not installed on this system. To build and deploy Windows Phone applications on devices, install the Windows Phone SDK.");
                }
            }
        }
    }
}
