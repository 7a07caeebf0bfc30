/*
 * Runs the real Windows Phone discovery against a device store folder named by
 * WINDOWS_PHONE_DEVICE_STORE, which holds one phone whose properties give OS 8.1. The discovery
 * and emulator service are composed from a MEF catalog, with do-nothing fakes for their other
 * imports, and the container becomes the global service locator. The first phone any discovery
 * reports is given a generated XAP. The app must then show up among the installed apps and, once
 * started, leave a running marker in the store. Deleting the store afterwards must make a further
 * start fail.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio.DeviceConnectivity.Interop;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Services;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Usb;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.ServiceLocation;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.Devices
{
    /// <summary>
    /// A Windows Phone attached to the device SDK, as the discovery finds it and a deployment
    /// installs and starts an app on it.
    /// </summary>
    public class WindowsPhoneDeviceTests
    {
        private const string PhoneId = "30F105C9-681E-420b-A277-7C086EAD8A4E";
        private const string ProductId = "{6a3b1f0e-2c4d-4e5f-8a9b-1c2d3e4f5a6b}";

        /// <summary>
        /// Writes app.xap into the given folder as a zip holding a WMAppManifest.xml that carries
        /// ProductId, plus an empty ApplicationIcon.png entry.
        /// </summary>
        private static string Xap(string folder)
        {
            var path = Path.Combine(folder, "app.xap");
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(archive.CreateEntry("WMAppManifest.xml").Open()))
                {
                    writer.Write("<Deployment><App ProductID=\"" + ProductId + "\" Version=\"1.0.0.0\" Genre=\"apps.normal\" RuntimeType=\"Silverlight\" /></Deployment>");
                }

                archive.CreateEntry("ApplicationIcon.png").Open().Dispose();
            }

            return path;
        }

        [Fact]
        public async Task AnAttachedPhoneIsFoundAndAnAppDeployedToItIsInstalledAndStarted()
        {
            var store = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The phone is a folder named by PhoneId inside a fresh temp store, and its
            // device.properties sets the OS version the test later expects to read as 8.1.
            Directory.CreateDirectory(Path.Combine(store, PhoneId));
            File.WriteAllText(Path.Combine(store, PhoneId, "device.properties"), "OSVersion=8.1\n");
            Environment.SetEnvironmentVariable("WINDOWS_PHONE_DEVICE_STORE", store);

            // The SDK is loaded by its name, which the package's resolver answers from its folder.
            ResolveEventHandler resolve = (sender, e) => new AssemblyName(e.Name).Name == typeof(ConManClass).Assembly.GetName().Name ? typeof(ConManClass).Assembly : null;
            // The handler answers only the SDK assembly's simple name and returns null for any
            // other; the finally block removes it so later tests are unaffected.
            AppDomain.CurrentDomain.AssemblyResolve += resolve;
            try
            {
                // Type.GetType with an assembly-qualified name loads the Windows Phone assembly by
                // its name.
                var discoveryType = Type.GetType("Telerik.BlackDragon.Client.Mobile.WindowsPhone.WP8DeviceDiscovery, Telerik.BlackDragon.Client.Mobile.WindowsPhone");
                var container = new CompositionContainer(new TypeCatalog(discoveryType, discoveryType.Assembly.GetType("Telerik.BlackDragon.Client.Mobile.WindowsPhone.WP8EmulatorService")));
                container.ComposeExportedValue(Answers<IMessageDisplayService>.Nothing());
                container.ComposeExportedValue(Answers<IUsbDeviceListener>.Nothing());
                container.ComposeExportedValue(Answers<ILogger>.Nothing());
                container.ComposeExportedValue(Answers<IEmulatorDeploymentService>.Nothing());
                // A plain SynchronizationContext is exported for imports of that type; its Post
                // queues work to the thread pool.
                container.ComposeExportedValue(new SynchronizationContext());
                // ServiceLocator.Current is set for the whole process, so code that resolves
                // services through it gets this container.
                ServiceLocator.Current = new CompositionServiceLocator(container);

                var found = new TaskCompletionSource<IMobileDevice>();
                foreach (var discovery in container.GetExportedValues<IDeviceDiscovery>())
                {
                    // TrySetResult keeps the first phone reported by any discovery and ignores the
                    // rest.
                    discovery.DeviceFound += (sender, e) => found.TrySetResult(e.Value);
                }

                // The test fails if no phone is reported within 15 seconds.
                Assert.Same(found.Task, await Task.WhenAny(found.Task, Task.Delay(TimeSpan.FromSeconds(15))));
                var phone = found.Task.Result;
                Assert.Equal(new Version(8, 1), phone.Version);

                // The XAP is written inside the store folder, so the deletion below removes it as
                // well.
                await phone.DeployPackageAsync(new FileInfo(Xap(store)), new System.Progress<Percentage>(), CancellationToken.None);
                Assert.Contains(ProductId, await phone.GetInstalledApplicationIdentifiersAsync());
                var app = await phone.GetApplicationAsync(ProductId, ProjectFramework.Cordova);
                await app.StartApplicationAsync();
                // A started app is detected by the marker file "running" under apps and ProductId
                // in the phone's folder.
                Assert.True(File.Exists(Path.Combine(store, PhoneId, "apps", ProductId, "running")));

                // Once the phone is taken away, starting the app fails as the device is gone.
                Directory.Delete(store, recursive: true);
                await Assert.ThrowsAnyAsync<Exception>(() => app.StartApplicationAsync());
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= resolve;
            }
        }
    }
}
