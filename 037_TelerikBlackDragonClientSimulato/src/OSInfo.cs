/*
 * Holds an operating system version and a list of user agent templates, and produces the user
 * agent string for that version. GetUserAgent picks the first template whose version range
 * contains the version and fills in its placeholders. It returns an empty string when no template
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Simulator.DeviceDefinitions;

namespace Telerik.BlackDragon.Client.Simulator
{
    public class OSInfo
    {
        private readonly UserAgentInfo[] userAgents;
        private Version version;

        public Version Version
        {
            get { return this.version; }
            set { this.version = value; }
        }

        public string UserAgent
        {
            get { return this.GetUserAgent(); }
        }

        public OSInfo() { }

        public OSInfo(IEnumerable<UserAgentData> userAgentsData, string version)
            : this()
        {
            // TryParse leaves version null when the text does not parse.
            Version.TryParse(version, out this.version);

            this.userAgents = userAgentsData.Select(x => new UserAgentInfo(x)).ToArray();
        }

        private string GetUserAgent()
        {
            // The first match wins, so the order of userAgentsData settles overlapping ranges. A
            // null MaxVersion leaves the range open above.
            var validUserAgent = this.userAgents.FirstOrDefault(
                x => this.Version.CompareTo(x.MinVersion) >= 0 && (x.MaxVersion == null || this.Version.CompareTo(x.MaxVersion) <= 0));

            if (validUserAgent != null)
            {
                // ToString(2) keeps major and minor only: 7.1.2 gives "7.1" for <version> and
                // "7_1" for <version_escaped>.
                var iOSVersion = this.Version.ToString(2);
                return validUserAgent.UserAgent.Replace("<version>", iOSVersion).Replace("<version_escaped>", iOSVersion.Replace(".", "_"));
            }

            return string.Empty;
        }
    }
}
