using System;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Allows settings to be stored and retrieved locally using class type. Supports two sections - application wide and account bound sections.
    /// </summary>
	public interface ILocalSettingsService
	{
		/// <summary>
		/// Gets a sets from settings file.
		/// </summary>
		/// <typeparam name="T">The type of settings to get.</typeparam>
		T GetSetting<T>();

		/// <summary>
		/// Saves a setting to the settings file.
		/// </summary>
		/// <param name="setting">The setting to save. Its type is used as unique key.</param>
		void SaveSetting(object setting);

		/// <summary>
		/// Occurs when settings are changed.
		/// </summary>
		event EventHandler SettingsChanged;
	}
}
