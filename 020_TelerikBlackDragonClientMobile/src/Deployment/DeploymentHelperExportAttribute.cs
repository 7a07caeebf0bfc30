namespace Telerik.BlackDragon.Client.Mobile.Deployment
{
    using System;
    using System.ComponentModel.Composition;
    using Common.Data.MobileService;

    /// <summary>
    /// Represents the mobile implementation of <see cref="ExportAttribute" /> for easy <see cref="IDeploymentHelper" /> export of specific device platform.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DeploymentHelperExportAttribute : ExportAttribute, IDeploymentHelperMetadata
    {
        /// <summary>
        /// MEF importers use this value to select the IDeploymentHelper for a platform.
        /// </summary>
        private readonly DevicePlatform devicePlatform;

        /// <summary>
        /// Gets the device platform.
        /// </summary>
        /// <value>
        /// The device platform.
        /// </value>
        public DevicePlatform DevicePlatform
        {
            get { return this.devicePlatform; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentHelperExportAttribute"/> class.
        /// </summary>
        /// <param name="devicePlatform">The device platform.</param>
        public DeploymentHelperExportAttribute(DevicePlatform devicePlatform)
            : base(typeof(IDeploymentHelper))
        {
            // Fixes the contract type to IDeploymentHelper, so decorated classes do not need a
            // separate Export.
            this.devicePlatform = devicePlatform;
        }
    }
}
