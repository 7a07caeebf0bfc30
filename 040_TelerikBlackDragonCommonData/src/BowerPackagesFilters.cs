/*
 * Holds a set of blacklisted strings and a string-to-string duplicates map.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Data
{
    public class BowerPackagesFilters
	{
		public ISet<string> Blacklist { get; set; }

		public IDictionary<string, string> DuplicatesList { get; set; }
	}
}
