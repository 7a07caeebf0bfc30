// Stand-in for the Windows Phone SDK's CoreCon datastore interop: platforms, devices and their properties.
using System;
using System.Collections;
using System.Collections.Generic;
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
    /// The connectivity manager is a COM class the SDK registers; without the SDK, creating it
    /// fails as COM does for a class that is not registered.
    /// </summary>
    public class ConManClass
    {
        private const int ClassNotRegistered = unchecked((int)0x80040154);

        public ConManClass()
        {
            throw new COMException("The Windows Phone SDK connectivity manager is not registered on this machine.", ClassNotRegistered);
        }

        public void SetLocale(uint localeId)
        {
        }

        public CcDatastore GetDatastore(uint localeId)
        {
            return null;
        }

        public ConManServer GetConnection(ICcDevice device, uint timeout, object options, out string connectionType)
        {
            connectionType = null;
            return null;
        }
    }
}
