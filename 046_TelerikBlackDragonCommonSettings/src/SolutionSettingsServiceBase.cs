/*
 * Base for services that load and save the per-solution user settings file, using only
 * registrations scoped to SolutionUser. OnImportsSatisfied passes the registry's current
 * registrations, and later ones through the TypeRegistered event, to RegisterTypes on the
 * solutionUserSettings field. Subclasses supply the file existence check and the rename used for
 * layout migration. Loading falls back to default objects when reading throws. Saving records the
 * saved container as the current solutionUserSettings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Settings.Implementations;

namespace Telerik.BlackDragon.Common.Settings
{
	public abstract class SolutionSettingsServiceBase
	{
		/// <summary>
		/// Appended to the folder name in the older file layout, and used alone as the file name in
		/// the current one.
		/// </summary>
		public const string SolutionUserSettingsFileSuffix = ".user-settings.xml";
		/// <summary>
		/// Receives every SolutionUser registration through RegisterSolutionSettingTypes, and is
		/// replaced after each successful save.
		/// </summary>
		protected ISettings solutionUserSettings;

		protected SolutionSettingsServiceBase(
			ISettingsStorageProvider settingsStorageProvider,
			ISettingsTypeRegistry settingsTypeRegistry)
		{
			this.SettingsStorageProvider = settingsStorageProvider;
			this.SettingsTypeRegistry = settingsTypeRegistry;
		}

		public ISettingsStorageProvider SettingsStorageProvider { get; internal set; }

		public ISettingsTypeRegistry SettingsTypeRegistry { get; internal set; }
		public virtual void OnImportsSatisfied()
		{
			this.RegisterTypes(this.SettingsTypeRegistry.RegisteredTypes);
			// Each later registration is forwarded as a one-item array, and this lambda keeps the
			// instance subscribed to the registry.
			this.SettingsTypeRegistry.TypeRegistered += (s, e) => this.RegisterTypes(new[] { e.Value });
		}

		public string GetSolutionSettingsPath(string solutionFolder)
		{
			var solutionName = Path.GetFileName(solutionFolder);

			// Example: folder C:\src\App gives the old path C:\src\App\App.user-settings.xml and
			// the new path C:\src\App\.user-settings.xml. With a trailing separator the folder
			// name is empty, so both paths match.
			var oldSolutionSettingsFilePath = Path.Combine(solutionFolder, solutionName + SolutionUserSettingsFileSuffix);
			var solutionSettingsFilePath = Path.Combine(solutionFolder, SolutionUserSettingsFileSuffix);

			// Renames only when the old file exists and the new one does not, so an existing
			// new-format file is left in place. Identical paths never rename.
			if (this.CheckFileExistence(oldSolutionSettingsFilePath) && !this.CheckFileExistence(solutionSettingsFilePath))
			{
				this.RenameSettingsFile(oldSolutionSettingsFilePath, solutionSettingsFilePath);
			}

			return Path.Combine(solutionFolder, SolutionUserSettingsFileSuffix);
		}

		protected async Task SaveSolutionUserSettingsCore(ISettings settings, string solutionSettingsFilePath)
		{
			// Only SolutionUser registrations are handed to the storage provider, so types of
			// other scopes are not written here.
			var solutionUserSettingTypes = this.SettingsTypeRegistry.RegisteredTypes.Where(x => x.SettingScope == SettingScope.SolutionUser);
			
			await this.SettingsStorageProvider.SaveSettings(solutionSettingsFilePath, settings, solutionUserSettingTypes);

			// This line runs only after the save completes; if SaveSettings throws, the previous
			// settings stay in the field.
			this.solutionUserSettings = settings;
		}

		protected virtual void RegisterSolutionSettingsTypesSpecific(
			IEnumerable<TypeRegistration> typeRegistrations)
		{
		}

		protected void RegisterTypes(IEnumerable<TypeRegistration> newSettingTypes)
		{
			this.RegisterSolutionSettingTypes(newSettingTypes);
		}

		/// <summary>
		/// The filtered list goes to solutionUserSettings, but the subclass hook receives the
		/// unfiltered registrations and must filter them itself if needed.
		/// </summary>
		protected void RegisterSolutionSettingTypes(IEnumerable<TypeRegistration> typeRegistrations)
		{
			var settingTypes =
				typeRegistrations.Where(
					x => x.SettingScope == SettingScope.SolutionUser);

			this.solutionUserSettings.RegisterTypes(settingTypes, this.SettingsStorageProvider);
			this.RegisterSolutionSettingsTypesSpecific(typeRegistrations);
		}

		protected virtual async Task<ISettings> LoadSolutionSettings(string settingsFilePath)
		{
			ISettings settings;
			// A null path or a missing file returns null rather than defaults, so callers must
			// handle null.
			if (settingsFilePath != null && this.CheckFileExistence(settingsFilePath))
			{
				var settingTypes =
					this.SettingsTypeRegistry.RegisteredTypes.Where(
						x => x.SettingScope == SettingScope.SolutionUser).ToArray();
				try
				{
					settings = await this.SettingsStorageProvider.LoadSettings(
						settingsFilePath,
						settingTypes);
				}
				catch (Exception)
				{
					// Any load failure is swallowed and replaced with fresh defaults for the same
					// SolutionUser types, so a corrupt file does not propagate an exception.
					settings = this.CreateDefaultSettings(settingTypes);
				}
			}
			else
			{
				settings = null;
			}

			return settings;
		}

		protected abstract bool CheckFileExistence(string filePath);

		protected abstract void RenameSettingsFile(string oldSettingsPath, string newSettingsPath);


		/// <summary>
		/// Builds a SettingsImplementation holding one default object per registration, created by
		/// CreateDefaultSettingsObject on the registration's Type.
		/// </summary>
		protected ISettings CreateDefaultSettings(IEnumerable<TypeRegistration> settingTypes)
		{
			var settings = new SettingsImplementation();
			foreach (var settingType in settingTypes)
			{
				var defaultSettingObject = settingType.Type.CreateDefaultSettingsObject();
				settings.Set(settingType.Type, defaultSettingObject);
			}

			return settings;
		}
	}
}
