namespace Telerik.BlackDragon.Common.Settings
{
	/// <summary>
	/// SolutionUser types are the only ones stored in the per-solution file.
	/// </summary>
	public enum SettingScope
	{
		User,
		SolutionUser,

		/// <summary>
		/// The names below are the ones some setting classes and services use for the two stores: the user's file
		/// and the per-solution file.
		/// </summary>
		Global = User,
		Application = User,
		UserOnly = User,
		Solution = SolutionUser,
	}
}
