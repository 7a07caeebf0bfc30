/*
 * Pulls the first version-like number out of free text, so "iOS 9.3.2" gives 9.3.2. Text with no
 * digits throws FormatException.
 */
using System;
using System.Text.RegularExpressions;

namespace Telerik.BlackDragon.Client.Mobile
{
	public static class MobileVersion
	{
		/// <summary>
		/// One to four numeric parts separated by dots; all parts after the first are optional.
		/// </summary>
		private const string VersionRegex = @"\d+(\.\d+)?(\.\d+)?(\.\d+)?";
		private const string VersionError = "Invalid version format: '{0}'.";

		public static System.Version Extract(string versionString)
		{
			var match = Regex.Match(versionString, VersionRegex);
			if (match.Success)
			{
				// A lone number such as "10" reads as that major version.
				if (!match.Groups[1].Success)
				{
					// System.Version.Parse rejects a single component, so the constructor builds
					// major.0 instead.
					return new System.Version(int.Parse(match.Value), 0);
				}

				var extractedVersion = System.Version.Parse(match.Value);
				return extractedVersion;
			}
			else
			{
				var message = string.Format(VersionError, versionString);
				throw new FormatException(message);
			}
		}
	}
}
