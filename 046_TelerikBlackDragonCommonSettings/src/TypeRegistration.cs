/*
 * Pairs a setting Type with its SettingScope; both are fixed by the constructor, and the services
 * filter registrations by scope.
 */
using System;

namespace Telerik.BlackDragon.Common.Settings
{
	public class TypeRegistration
	{
		public Type Type { get; private set; }
		public SettingScope SettingScope { get; private set; }

		public TypeRegistration(Type type, SettingScope settingScope)
		{
			this.Type = type;
			this.SettingScope = settingScope;
		}
	}
}
