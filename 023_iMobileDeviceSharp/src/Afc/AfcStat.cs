/*
 * Holds the key/value pairs of an AFC stat reply and gives typed views of them. The constructor
 * splits the raw reply into a dictionary once. Each property then parses its own entry on every
 * read, so a missing key throws KeyNotFoundException and a non-numeric value throws
 * FormatException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace iMobileDeviceSharp.Afc
{
    public class AfcStat
    {
        private readonly Dictionary<string, string> statValues;

        private static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public long Size => long.Parse(this.statValues["st_size"]);

        public long BlockCount => long.Parse(this.statValues["st_blocks"]);

        public long LinkCount => long.Parse(this.statValues["st_nlink"]);

        public AfcFileKind Kind
        {
            get
            {
                var untypedKind = this.statValues["st_ifmt"];
                switch (untypedKind)
                {
                    case "S_IFREG": return AfcFileKind.File;
                    case "S_IFDIR": return AfcFileKind.Directory;
                    case "S_IFLNK": return AfcFileKind.Symlink;
                }

                // Any st_ifmt value other than the three handled above ends here.
                throw new Exception("Unknown file kind.");
            }
        }

        public DateTime CreatedAt
        {
            get
            {
                var untypedCreatedAt = long.Parse(this.statValues["st_birthtime"]);
                // Dividing by 100 turns nanoseconds into 100 ns ticks, so 1500000000 becomes
                // 15000000 ticks, which is 1.5 s after the epoch in UTC, before the shift to local
                // time.
                return unixEpoch.AddTicks(untypedCreatedAt / 100).ToLocalTime();
            }
        }

        public DateTime LastModifiedAt
        {
            get
            {
                var untypedLastModified = long.Parse(this.statValues["st_mtime"]);
                return unixEpoch.AddTicks(untypedLastModified / 100).ToLocalTime();
            }
        }

        internal AfcStat(string statResponse)
        {
            this.statValues = ParseStatResponse(statResponse);
        }

        private static Dictionary<string, string> ParseStatResponse(string statResponse)
        {
            // Fields are separated by NUL characters, since new char[1] holds a single '\0', and
            // they alternate key, value, key, value.
            var parts = statResponse.Split(new char[1], StringSplitOptions.RemoveEmptyEntries);
            var keys = parts.Where((element, position) => position % 2 == 0);
            var values = parts.Where((element, position) => position % 2 != 0);
            var valueIndex = 0;

            // ToDictionary calls the value selector once per key, in order, so the counter pairs
            // the nth key with the nth value. A duplicate key throws ArgumentException, and a
            // trailing key with no value makes ElementAt throw.
            return keys.ToDictionary(k => k, v => values.ElementAt(valueIndex++));
        }
    }
}
