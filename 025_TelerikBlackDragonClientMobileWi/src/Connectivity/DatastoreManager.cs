/*
 * Opens the device connectivity datastore for one locale and finds deployment platforms in it by
 * ID. The constructor creates the connection manager, sets its locale and fetches the datastore.
 * GetPlatform filters the datastore's platform objects through the ObjectContainerExtensions
 * helpers and wraps each one in a DeploymentPlatform that is handed this manager. COM errors from
 * either stage surface as DatastoreException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common;
using Microsoft.VisualStudio.DeviceConnectivity.Interop;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    internal class DatastoreManager
    {
        private readonly ConManClass conmanObject;

        private readonly CcDatastore datastore;

        public DatastoreManager(uint localeId)
        {
            try
            {
                this.conmanObject = new ConManClass();

                // The locale is set on the manager before the datastore is requested with that
                // same locale.
                this.conmanObject.SetLocale(localeId);

                this.datastore = this.conmanObject.GetDatastore(localeId);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                throw new DatastoreException(e);
            }
        }

        internal ConManClass ConmanObject
        {
            get
            {
                return this.conmanObject;
            }
        }

        /// <summary>
        /// The ID match ignores case, so "abc" finds a platform whose ID is "ABC". If no platform
        /// matches, the method throws PlatformNotFoundException rather than returning null.
        /// </summary>
        public DeploymentPlatform GetPlatform(string platformId)
        {
            try
            {
                Argument.MustNotBeNull(platformId, "platformId");
                // GetPlatforms is lazy, so the COM enumeration actually runs here inside the try,
                // and its COMException is wrapped.
                var platform = this.GetPlatforms().FirstOrDefault(c => platformId.Equals(c.Id, StringComparison.InvariantCultureIgnoreCase));

                if (platform == null)
                {
                    throw new PlatformNotFoundException();
                }

                return platform;
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                throw new DatastoreException(e);
            }
        }

        private IEnumerable<DeploymentPlatform> GetPlatforms()
        {
            // If the platform container is not an ICcObjectContainer, the sequence is empty, and
            // GetPlatform then throws PlatformNotFoundException.
            var platformContainer = this.datastore.PlatformContainer as ICcObjectContainer;
            if (platformContainer != null)
            {
                var platforms = platformContainer.ObjectsOfType<ICcPlatform>();

                return platforms.Select(p => new DeploymentPlatform(this, p));
            }

            return Enumerable.Empty<DeploymentPlatform>();
        }
    }
}
