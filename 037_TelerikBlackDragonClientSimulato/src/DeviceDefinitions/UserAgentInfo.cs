/*
 * Holds one user agent string with the version range it applies to, parsed from the text fields of
 * a UserAgentData.
 */
using System;

namespace Telerik.BlackDragon.Client.Simulator.DeviceDefinitions
{
    internal class UserAgentInfo
    {
        private readonly Version minVersion;
        private readonly Version maxVersion;

        public UserAgentInfo(UserAgentData userAgentData)
        {
            // A missing or malformed version text makes TryParse fail and leaves that bound null,
            // with no error raised.
            Version.TryParse(userAgentData.MinVersion, out this.minVersion);
            Version.TryParse(userAgentData.MaxVersion, out this.maxVersion);
            this.UserAgent = userAgentData.UserAgent;
        }

        public Version MinVersion
        {
            get
            {
                return minVersion;
            }
        }

        public Version MaxVersion
        {
            get
            {
                return maxVersion;
            }
        }

        public string UserAgent { get; private set; }
    }
}
