// Stand-in for the Windows Phone SDK's device connectivity (CoreCon) and the devices behind it: a plain device store.
// The store is a folder (WINDOWS_PHONE_DEVICE_STORE, else "WindowsPhoneDevices" under the local application data);
// each folder in it is a device given to the store, named by the device's ID, holding a "device.properties" file of
// name=value lines (Name, Emulator, IsPseudoDevice, OSVersion). The SDK's "Windows Phone Device" entry is always listed
// and counts as attached while its folder exists. A connected device keeps its installed apps in "apps" and its file
// system in "files" inside its folder (see Connection.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.DeviceConnectivity.Interop
{
    public interface ICcObject
    {
        string ID { get; }

        string Name { get; }

        object PropertyContainer { get; }
    }

    public interface ICcObjectContainer : IEnumerable<ICcObject>
    {
        IEnumerable EnumerateObjects();
    }

    public interface ICcProperty
    {
        string Value { get; }
    }

    public interface ICcDevice
    {
    }

    public interface ICcPlatform
    {
        object DeviceContainer { get; }
    }

    public interface CcDatastore
    {
        object PlatformContainer { get; }
    }

    /// <summary>
    /// The connectivity manager: the datastore of the Windows Phone 8 platform and connections to
    /// its devices.
    /// </summary>
    public class ConManClass
    {
        internal const string PlatformId = "7E6B29E6-AAE1-41dc-9849-049507CBA2B0";
        internal const string PhoneId = "30F105C9-681E-420b-A277-7C086EAD8A4E";

        public void SetLocale(uint localeId)
        {
        }

        public CcDatastore GetDatastore(uint localeId)
        {
            var root = Environment.GetEnvironmentVariable("WINDOWS_PHONE_DEVICE_STORE");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WindowsPhoneDevices");
            }

            return new Datastore(root);
        }

        /// <summary>
        /// The connection to a device; connecting to it fails as the SDK does when its folder is
        /// not there (no device attached).
        /// </summary>
        public ConManServer GetConnection(ICcDevice device, uint timeout, object options, out string connectionType)
        {
            connectionType = "stand-in";
            return new Connection((Device)device);
        }
    }

    internal class CcObject : ICcObject, ICcProperty
    {
        public CcObject(string id, string name, IDictionary<string, string> properties)
        {
            this.ID = id;
            this.Name = name;
            this.Properties = properties;
        }

        public string ID { get; private set; }

        public string Name { get; private set; }

        public string Value
        {
            get { return this.Name; }
        }

        public IDictionary<string, string> Properties { get; private set; }

        public object PropertyContainer
        {
            get { return new Container(this.Properties.Select(p => new CcObject(p.Key, p.Value, new Dictionary<string, string>()))); }
        }
    }

    internal class Container : ICcObjectContainer
    {
        private readonly List<ICcObject> objects;

        public Container(IEnumerable<ICcObject> objects)
        {
            this.objects = objects.ToList();
        }

        public IEnumerable EnumerateObjects()
        {
            return this.objects;
        }

        public IEnumerator<ICcObject> GetEnumerator()
        {
            return this.objects.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    internal class Datastore : CcDatastore
    {
        private readonly string root;

        public Datastore(string root)
        {
            this.root = root;
        }

        public object PlatformContainer
        {
            get { return new Container(new[] { new Platform(this.root) }); }
        }
    }

    internal class Platform : CcObject, ICcPlatform
    {
        private readonly string root;

        public Platform(string root)
            : base(ConManClass.PlatformId, "Windows Phone 8", new Dictionary<string, string>())
        {
            this.root = root;
        }

        /// <summary>
        /// Read from the store folder each time, so devices given or taken away later are seen.
        /// </summary>
        public object DeviceContainer
        {
            get
            {
                var folders = Directory.Exists(this.root) ? Directory.GetDirectories(this.root) : new string[0];
                var devices = folders.Select(folder => Device.Read(folder)).ToList();
                if (!devices.Any(device => string.Equals(device.ID, ConManClass.PhoneId, StringComparison.OrdinalIgnoreCase)))
                {
                    devices.Insert(0, Device.Read(Path.Combine(this.root, ConManClass.PhoneId)));
                }

                return new Container(devices);
            }
        }
    }

    internal class Device : CcObject, ICcDevice
    {
        private Device(string folder, IDictionary<string, string> properties)
            : base(Path.GetFileName(folder), properties.TryGetValue("Name", out var name) ? name : "Windows Phone Device", properties)
        {
            this.Folder = folder;
        }

        public string Folder { get; private set; }

        public bool IsAttached
        {
            get { return Directory.Exists(this.Folder); }
        }

        public static Device Read(string folder)
        {
            var properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var file = Path.Combine(folder, "device.properties");
            if (File.Exists(file))
            {
                foreach (var line in File.ReadAllLines(file).Where(line => line.Contains("=")))
                {
                    int separator = line.IndexOf('=');
                    properties[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }

            return new Device(folder, properties);
        }
    }

    /// <summary>
    /// The HRESULTs the stand-in fails with: the SDK's "no connected devices" (which 025 tells
    /// apart), else the Win32 "device not ready" and "not found".
    /// </summary>
    internal static class Errors
    {
        public const int NoConnectedDevices = unchecked((int)0x89731810);
        public const int NotReady = unchecked((int)0x80070015);
        public const int NotFound = unchecked((int)0x80070490);
    }
}
