/*
 * Tags a class with one device platform as MEF export metadata, so importers can read the platform
 * through IDevicePlatformMetadata without creating the part.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DevicePlatformAttribute : Attribute, IDevicePlatformMetadata
    {
        private readonly DevicePlatform devicePlatform;

        public DevicePlatform DevicePlatform
        {
            get { return this.devicePlatform; }
        }

        public DevicePlatformAttribute(DevicePlatform devicePlatform)
        {
            this.devicePlatform = devicePlatform;
        }
    }
}
