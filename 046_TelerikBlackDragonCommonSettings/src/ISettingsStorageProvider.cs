/*
 * Reads and writes ISettings in two ways: asynchronously by settings file path, or synchronously
 * through an XmlReader or XmlWriter. Each way takes the TypeRegistration list that tells it which
 * setting types to handle. GetDeserializedObject converts a single element to a given type, and
 * GetSyncRoot returns an object for a settings file path.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using System.Xml;

namespace Telerik.BlackDragon.Common.Settings
{
	public interface ISettingsStorageProvider
	{
		Task<ISettings> LoadSettings(
			string settingsFilePath,
			IEnumerable<TypeRegistration> settingTypes);

		Task SaveSettings(
			string settingsFilePath,
			ISettings settings,
			IEnumerable<TypeRegistration> settingTypes);

		ISettings DeserializeSettings(
			XmlReader xmlReader,
			IEnumerable<TypeRegistration> settingTypes);

		void SerializeSettings(
			XmlWriter writer,
			ISettings settings,
			IEnumerable<TypeRegistration> settingTypes);

		object GetDeserializedObject(object element, Type type);

		object GetSyncRoot(string settingsFilePath);
	}
}
