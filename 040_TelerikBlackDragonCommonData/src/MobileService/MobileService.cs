/*
 * Defines enums shared by mobile build and provisioning code, together with contracts for
 * provision files. Provisions are imported from a stream, listed, fetched and removed by Guid
 * through routes at mobileprovisions or account/mobileprovisions. IUserMobileProvisionStore covers
 * the storage side and also reports its directory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.MobileService
{
    /// <summary>
    /// Flag values are powers of two so they combine: LocalPath | Url is 3, and all three together
    /// give 7.
    /// </summary>
    [Flags]
    public enum AcceptResultsEnum
    {
        LocalPath = 1,
        Url = 2,
        String = 4
    }

    /// <summary>
    /// Numbering starts at 1, so the default value 0 matches no named platform.
    /// </summary>
    public enum DevicePlatform
    {
        [Display(Name = "iOS")]
        iOS = 1,

        [Display(Name = "Android")]
        Android = 2,

        [Display(Name = "Windows Phone", ShortName = "WP8")]
        WP8 = 3,

        [Display(Name = "BlackBerry")]
        BlackBerry = 4
    }

    /// <summary>
    /// Values run in order from iPhone = 0, so Custom is 9, and inserting a member shifts every
    /// later number.
    /// </summary>
    public enum DeviceType
    {
        iPhone = 0,
        iPhone5,
        iPhone6,
        iPhone6Plus,
        iPad,
        iPadPro,
        AndroidPhone,
        AndroidTablet,
        WindowsPhone,
        Custom
    }

    [Flags]
    public enum DispositionEnum
    {
        BuildResult = 1,
        AdditionalFile = 2,
        BuildResultMetadata = 4
    }

    public enum ProvisionType
    {
        /// <summary>
        /// No provision type known or chosen; lists of real types leave it out.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Development is 0, so default(ProvisionType) is Development rather than Unknown;
        /// AppStore, AdHoc and Enterprise follow as 1, 2 and 3.
        /// </summary>
        [Display(Name = "Development")]
        Development = 0,

        [Display(Name = "App Store")]
        AppStore,

        [Display(Name = "AdHoc")]
        AdHoc,

        [Display(Name = "Enterprise")]
        Enterprise
    }

    [Flags]
    public enum MobileInterfaceOrientations
    {
        None = 0,

        Portrait = 1,
        /// <summary>
        /// Landscape takes the next value, 2, so Portrait | Landscape is 3.
        /// </summary>
        Landscape
    }

    [AllowExpiredTenantAccess, Route("mobileprovisions")]
    public interface IMobileProvisionServiceContract
    {
        ProvisionData[] GetProvisions();

        [HttpMethod("POST")]
        ProvisionData ImportProvision(Stream provision);

        Stream GetProvision(Guid identifier);

        [HttpMethod("DELETE")]
        void RemoveProvision(Guid identifier);
    }

    [AllowExpiredTenantAccess, Route("account/mobileprovisions")]
    public interface IAccountMobileProvisionServiceContract
    {
        ProvisionData[] GetProvisions();

        [HttpMethod("POST")]
        ProvisionData ImportProvision(Stream provision);

        Stream GetProvision(Guid identifier);

        [HttpMethod("DELETE")]
        void RemoveProvision(Guid identifier);
    }

    public interface IUserMobileProvisionStore
    {
        ProvisionData AddProvision(Stream provisionStream);
        IEnumerable<ProvisionData> GetProvisions();
        Stream GetProvision(Guid identifier);
        void RemoveProvision(Guid identifier);
        string GetProvisionsDirectory();
    }
}
