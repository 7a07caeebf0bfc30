/*
 * Serves as the base for an application installed on a device and holds its identifier, device and
 * framework. Equality is defined over those three values. Derived classes implement the live-sync
 * settings, remote storage access and starting the app. Equals and GetHashCode use the same three
 * fields, so instances can serve as dictionary keys.
 */
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile
{
    using System;

    public abstract class MobileApplicationBase : IMobileApplication
    {
        private readonly String identifier;
        private readonly IDevice device;
        private readonly ProjectFramework framework;

        public String Identifier
        {
            get
            {
                return this.identifier;
            }
        }

        public IDevice Device
        {
            get
            {
                return this.device;
            }
        }

        public ProjectFramework Framework
        {
            get
            {
                return this.framework;
            }
        }

        protected MobileApplicationBase(String identifier, IDevice device, ProjectFramework framework)
        {
            this.identifier = identifier;
            this.device = device;
            this.framework = framework;
        }

        public Boolean Equals(IMobileApplication other)
        {
            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            if (Object.ReferenceEquals(null, other))
            {
                return false;
            }

            // Object.Equals tolerates null on either side. The identifier comparison is ordinal
            // and case-sensitive, and the device comparison goes through the device's own
            // Equals(Object).
            return Object.Equals(this.Identifier, other.Identifier) &&
                Object.Equals(this.Device, other.Device) &&
                Object.Equals(this.Framework, other.Framework);
        }

        public override Boolean Equals(Object other)
        {
            // The as-cast turns null, or any object that is not an IMobileApplication, into null,
            // so such a value compares unequal.
            return this.Equals(other as IMobileApplication);
        }

        public override Int32 GetHashCode()
        {
            // Multiplying by 23 can overflow, and unchecked lets the value wrap. With a null
            // identifier and device the steps give 391, then 8993, then 206839 plus the framework
            // hash.
            unchecked
            {
                var result = 17;
                result = (result * 23) + (this.Identifier != null ? this.Identifier.GetHashCode() : 0);
                result = (result * 23) + (this.Device != null ? this.Device.GetHashCode() : 0);
                result = (result * 23) + this.Framework.GetHashCode();
                return result;
            }
        }

        public abstract System.Threading.Tasks.Task<ILiveSyncSettings> GetLiveSyncSettingsAsync();

        public abstract System.Threading.Tasks.Task<Telerik.BlackDragon.Client.IO.IRemoteStorage> GetStorageAsync(ILiveSyncContext liveSyncContext, ILiveSyncSettings liveSyncSettings);

        public abstract System.Threading.Tasks.Task StartApplicationAsync();
    }
}
