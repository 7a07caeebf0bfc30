/*
 * A setting object that lists its settings keys and can rename one settings identifier to another.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Settings
{
	public interface IProjectSpecificSettings : ISettingObject
	{
		void UpdateSettingsIdentifier(string oldIdentifier, string newIdentifier);

		IEnumerable<string> SettingsKeys { get; }
	}
}
