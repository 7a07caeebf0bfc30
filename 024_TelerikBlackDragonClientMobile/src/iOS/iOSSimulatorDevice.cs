/*
 * Represents the iOS simulator as a device with fixed identity values and a log receiver created
 * on first use. It reports no installed applications when asked for a list, yet answers that any
 * given identifier is installed. It hands out a new iOSSimulatorApplication for every requested
 * identifier.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.iOS {
    internal class iOSSimulatorDevice : DeviceBase {
        private readonly Lazy<ILogReceiver> logReceiverLazy;

        public override string Identifier{
            // Every instance shares this constant. The discovery class removes the tracked device
            // by this identifier.
            get { return "iOSSimulatorDevice"; }
        }

        public override Common.Data.MobileService.DevicePlatform Platform {
            get { return Common.Data.MobileService.DevicePlatform.iOS; }
        }

        public override string DisplayName {
            get { return "iOS Simulator"; }
        }

        public override string Vendor {
            get { return "Apple"; }
        }

        public override string Model {
            get { return "iOS Simulator"; }
        }

        public override Version Version {
            // A new 0.0 Version is returned on each read.
            get { return new Version(); }
        }

        public override ILogReceiver LogReceiver {
            get { return this.logReceiverLazy.Value; }
        }

        public override bool HasWebInspector {
            get { return false; }
        }

        public override WebInspector.IWebInspector WebInspector {
            // Null is returned, matching HasWebInspector being false.
            get { return null; }
        }

        public override bool IsTablet {
            get { return false; }
        }

        public iOSSimulatorDevice() {
            // Lazy defers creating the EmptyLogReceiver until LogReceiver is first read. Later
            // reads get the same instance.
            this.logReceiverLazy = new Lazy<ILogReceiver>(() => new EmptyLogReceiver());
        }

        public override Task<IEnumerable<string>> GetInstalledApplicationIdentifiersAsync() {
            // An empty sequence is always returned, whatever is on the simulator.
            return TaskHelpers.FromResult(Enumerable.Empty<string>());
        }

        public override Task<bool> IsIonApplicationInstalledAsync(Project.ProjectFramework targetFramework) {
            return TaskHelpers.FromResult(false);
        }

        public override Task<IIonApplication> GetIonApplicationAsync(Project.ProjectFramework targetFramework) {
            throw new NotImplementedException();
        }

        public override Task<bool> IsApplicationInstalledAsync(string applicationIdentifier) {
            // True for every identifier, including null or unknown ones.
            return TaskHelpers.FromResult(true);
        }

        public override Task<IMobileApplication> GetApplicationAsync(string applicationIdentifier, Project.ProjectFramework targetFramework) {
            // A new application object bound to this device is built on each call. Nothing is
            // cached.
            var result = new iOSSimulatorApplication(applicationIdentifier, this, targetFramework);
            return TaskHelpers.FromResult<IMobileApplication>(result);
        }

        public override Task UninstallApplicationAsync(string applicationIdentifier) {
            throw new NotImplementedException();
        }

        public override Task DeployPackageAsync(FileInfo package, IProgress<Percentage> progress, CancellationToken cancellationToken) {
            throw new NotImplementedException();
        }
    }
}
