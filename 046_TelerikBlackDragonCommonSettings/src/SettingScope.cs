namespace Telerik.BlackDragon.Common.Settings
{
	/// <summary>
	/// SolutionUser types are the only ones stored in the per-solution file.
	/// </summary>
	public enum SettingScope
	{
		User,
		SolutionUser,
	}
}
