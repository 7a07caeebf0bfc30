/*
 * Represents a connected Windows Phone handset on top of a WP8Connection, reporting fixed identity
 * values and forwarding application queries, installs and removals to the connection. Application
 * identifiers are GUID strings, parsed with Guid.Parse before every connection call, so a
 * malformed identifier faults the returned task with a FormatException. Blocking connection calls
 * are wrapped in Task.Run. After a deploy, ApplicationsChanged is raised after a short delay
 * rather than at once, and the log receiver is built lazily through a virtual factory that derived
 * devices replace.
 */
namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Net;
  using System.Threading;
  using System.Threading.Tasks;
  using Connectivity;
  using Project;
  using IO;
  using WebInspector;
  using Common.Data.MobileService;
  using DeviceLog;

  internal class WP8Device : DeviceBase
  {
    /// <summary>
    /// Wait before raising ApplicationsChanged after an install, giving the device two seconds
    /// before listeners re-read the installed list.
    /// </summary>
    private static readonly TimeSpan applicationUnpackTime = TimeSpan.FromSeconds(2);
    /// <summary>
    /// Built on first LogReceiver access by calling the virtual InitializeLogReceiver, so a
    /// subclass override is used even though the Lazy is created in this constructor.
    /// </summary>
    private readonly Lazy<ILogReceiver> logReceiverLazy;

    public WP8Device(WP8Connection connection)
    {
      this.Connection = connection;
      this.logReceiverLazy = new Lazy<ILogReceiver>(this.InitializeLogReceiver);
    }

    protected WP8Connection Connection
    {
      get;
      private set;
    }

    public override string Identifier
    {
      get
      {
        return "WindowsPhone";
      }
    }

    public override DevicePlatform Platform
    {
      get
      {
        return DevicePlatform.WP8;
      }
    }

    public override string DisplayName
    {
      get
      {
        return "Device";
      }
    }

    public override bool SupportsIonUsbLiveSync
    {
      get
      {
        return false;
      }
    }

    public override string Vendor
    {
      get
      {
        return string.Empty;
      }
    }

    public override string Model
    {
      get
      {
        return "Windows Phone";
      }
    }

    public override Version Version
    {
      get
      {
        return this.Connection.OSVersion;
      }
    }

    public override ILogReceiver LogReceiver
    {
      get
      {
        return this.logReceiverLazy.Value;
      }
    }

    public override bool HasWebInspector
    {
      get
      {
        return false;
      }
    }

    public override IWebInspector WebInspector
    {
      get
      {
        return null;
      }
    }

    public override bool IsTablet
    {
      get
      {
        return false;
      }
    }

    public override Task<IEnumerable<string>> GetInstalledApplicationIdentifiersAsync()
    {
      return Task.Run<IEnumerable<string>>(
        () =>
        {
          // Each installed application is reported by its ProductIdString, the same GUID form the
          // other methods parse back.
          return this.Connection.GetInstalledApplications().Select(c => c.ProductIdString);
        });
    }

    public override Task<bool> IsIonApplicationInstalledAsync(ProjectFramework targetFramework)
    {
      // Only Cordova has an Ion application on this platform; every other framework reports false
      // without touching the device.
      if (targetFramework == ProjectFramework.Cordova)
      {
        return IsApplicationInstalledAsync(WP8IonApplication.ApplicationID);
      }

      return Task.FromResult(false);
    }

    public override Task<IIonApplication> GetIonApplicationAsync(ProjectFramework targetFramework)
    {
      return Task.Run<IIonApplication>(
        () =>
        {
          // Looks up the fixed Ion application ID whatever targetFramework is; the framework is
          // only passed on to the wrapper.
          var app = this.Connection.GetApplication(Guid.Parse(WP8IonApplication.ApplicationID));
          return new WP8IonApplication(app, this, targetFramework);
        });
    }

    public override Task<bool> IsApplicationInstalledAsync(string applicationIdentifier)
    {
      return Task.Run(() =>
      {
        var appId = Guid.Parse(applicationIdentifier);
        return this.Connection.IsApplicationInstalled(appId);
      });
    }

    public override Task<IMobileApplication> GetApplicationAsync(string applicationIdentifier, ProjectFramework targetFramework)
    {
      return Task.Run<IMobileApplication>(
        () =>
        {
          var app = this.Connection.GetApplication(Guid.Parse(applicationIdentifier));
          return new WP8Application(app, this, targetFramework);
        });
    }

    public override Task UninstallApplicationAsync(string applicationIdentifier)
    {
      return Task.Run(() => this.Connection.GetApplication(Guid.Parse(applicationIdentifier)).Uninstall());
    }

    public override Task DeployPackageAsync(FileInfo package, IProgress<Percentage> progress, CancellationToken cancellationToken)
    {
      return Task.Run(() =>
      {
        // The XAP manifest GUID identifies the app on the device, so a package already installed
        // under that GUID is uninstalled first and then installed fresh.
        var packageInfo = XapPackageInfo.FromPath(package.FullName);
        var guid = packageInfo.Manifest.XapGuid;

        if (this.Connection.IsApplicationInstalled(guid))
        {
          var existing = this.Connection.GetApplication(guid);
          existing.Uninstall();
        }

        // The manifest GUID is passed twice, once as the install key and once from the manifest
        // field, together with the genre, icon path and package path.
        this.Connection.InstallApplication(guid,
          packageInfo.Manifest.XapGuid,
          packageInfo.Manifest.Genre,
          packageInfo.IconPath,
          packageInfo.Path);

        this.RaiseApplicationsChangedWithDelay(); // Needs delay, so that the application list is updated 
      });
    }

    /// <summary>
    /// The deploy task does not await this, so DeployPackageAsync completes before the event fires
    /// about two seconds later.
    /// </summary>
    private async Task RaiseApplicationsChangedWithDelay()
    {
      await Task.Delay(applicationUnpackTime);
      this.RaiseApplicationsChanged();
    }

    /// <summary>
    /// The returned endpoint uses the IP address and debug port reported by the connection for the
    /// given port, not the port argument itself.
    /// </summary>
    public Task<EndPoint> GetEndPoint(int port)
    {
      return Task.Run(() =>
      {
        String userName;
        String ipAddress;
        int debugPort;

        this.Connection.GetEndPoints(port, out userName, out ipAddress, out debugPort);
        return new IPEndPoint(
          IPAddress.Parse(ipAddress),
          debugPort) as EndPoint;
      });
    }

    public Task<bool> GetIsConnectedAsync()
    {
      return Task.Run(async () =>
      {
        return this.Connection.IsConnected();
      });
    }

    /// <summary>
    /// Real devices read logs through WP8LogReceiver; emulators override this to return a receiver
    /// that does nothing.
    /// </summary>
    protected virtual ILogReceiver InitializeLogReceiver()
    {
      return new WP8LogReceiver(this);
    }
  }
}
