/*
 * Exposes which SettingScope store, user or solution-user, a setting belongs to.
 */
namespace Telerik.BlackDragon.Common.Settings
{
	public interface ISettingMetadata
	{
		SettingScope Scope { get; }
	}
}
