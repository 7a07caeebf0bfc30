/*
 * Writes build options into the string property bag of a build request. Accept results go under
 * "AcceptResults" joined by semicolons, and device platforms go under "Platform" joined by
 * DevicePlatformsDelimiter.
 */
using System.Linq;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile
{
    public static class BuildRequestDataExtensions
    {
        public const char DevicePlatformsDelimiter = ',';

        public static void SetAcceptResults(this BuildRequestData buildRequest, params AcceptResultsEnum[] acceptResults)
        {
            // An empty argument list skips the write, so any value set earlier stays as it was.
            if (acceptResults.Any())
            {
                buildRequest.Properties["AcceptResults"] = string.Join(";", acceptResults);
            }
        }

        public static void SetPlatform(this BuildRequestData buildRequest, params DevicePlatform[] devicePlatform)
        {
            if (devicePlatform.Any())
            {
                // Each enum value is written by its name, so two platforms become a single string
                // such as "A,B".
                buildRequest.Properties["Platform"] = string.Join(DevicePlatformsDelimiter.ToString(), devicePlatform);
            }
        }
    }
}
