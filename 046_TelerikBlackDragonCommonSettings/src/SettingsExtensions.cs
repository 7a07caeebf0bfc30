/*
 * Adds convenience operations to ISettings: storing a value under its static or runtime type,
 * filling in registered setting types, renaming the keys of project-specific settings, building a
 * defaults-only settings object and serializer-based cloning. RegisterTypes prefers a stored entry
 * that was not recognised earlier and whose name matches the type's short name, deserialized
 * through the storage provider. It falls back to a default instance only when the type is still
 * absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Telerik.BlackDragon.Common.Settings.Implementations;

namespace Telerik.BlackDragon.Common.Settings
{
    public static class SettingsExtensions
    {
        /// <summary>
        /// Keys by the runtime type, unlike Set&lt;T&gt;, which keys by the static T; a null value
        /// throws here because GetType is called on it.
        /// </summary>
        public static void SetWithType(this ISettings settings, object value)
        {
            settings.Set(value.GetType(), value);
        }

        public static void Set<T>(this ISettings settings, T value)
        {
            var type = typeof(T);
            settings.Set(type, value);
        }

        public static void RegisterTypes(
            this ISettings settings,
            IEnumerable<TypeRegistration> typeRegistrations,
            ISettingsStorageProvider storageProvider)
        {
            if (settings == null)
            {
                // A null settings object is ignored rather than raising an error.
                return;
            }

            var unknownObjectsDictionary = settings.GetAllUnknownObjects();

            foreach (var newTypeRegistration in typeRegistrations)
            {
                var newTypeRegistrationType = newTypeRegistration.Type;

                // Matches on Type.Name, the name without its namespace; when nothing matches,
                // FirstOrDefault yields a pair with a null key, which the next check rejects.
                var knownUnknownObject = unknownObjectsDictionary.FirstOrDefault(x => x.Key == newTypeRegistrationType.Name);

                // Search for same setting among unknown settings.
                if (!string.IsNullOrEmpty(knownUnknownObject.Key) && knownUnknownObject.Value != null)
                {                    
                    var matchedObject = storageProvider.GetDeserializedObject(knownUnknownObject.Value, newTypeRegistrationType);

                    if (matchedObject != null)
                    {
                        settings.Set(newTypeRegistrationType, matchedObject);
                        // The unknown entry is dropped once it has been turned into a typed
                        // setting, and continue skips the default-creation step.
                        settings.RemoveUnknown(knownUnknownObject.Key);
                        continue;
                    }
                }

                // An existing value is left untouched; a default is only created when
                // deserialization failed or no entry matched.
                if (!settings.Contains(newTypeRegistrationType))
                {
                    // Create new one for typoe registration if it hasn't been already deserialized.
                    settings.Set(newTypeRegistrationType, newTypeRegistrationType.CreateDefaultSettingsObject());
                }
            }
        }

        public static void UpdateSettingsProjectIdentifier(this ISettings settings, string oldProjectIdentity, string newProjectIdentity)
        {
            var projectSpecificSettings = settings.GetAssignableFrom<IProjectSpecificSettings>();
            foreach (var projectSpecificSetting in projectSpecificSettings)
            {
                projectSpecificSetting.UpdateSettingsIdentifier(oldProjectIdentity, newProjectIdentity);
            }
        }

        public static void RemoveSolutionNameFromSettingsIdentifier(this ISettings settings)
        {
            var projectSpecificSettings = settings.GetAssignableFrom<IProjectSpecificSettings>();
            foreach (var projectSpecificSetting in projectSpecificSettings)
            {
                // Keys are copied into a dictionary before any renaming starts, so the key
                // collection is not read while it is being changed. With '/' as separator,
                // "Sol/App" becomes "App".
                var identifierNewIdentifierKeys =
                    projectSpecificSetting.SettingsKeys.Where(
                                                    key => key.Contains(Path.DirectorySeparatorChar))
                                              .ToDictionary(
                                                    key => key,
                                                    key => key.Substring(key.IndexOf(Path.DirectorySeparatorChar) + 1));

                foreach (var identifierNewIdentifierKey in identifierNewIdentifierKeys)
                {
                    projectSpecificSetting.UpdateSettingsIdentifier(
                        identifierNewIdentifierKey.Key,
                        identifierNewIdentifierKey.Value);
                }
            }
        }

        public static void UpdateSettingsSolutionName(this ISettings settings, string oldSolutionName, string newSolutionName)
        {
            var projectSpecificSettings = settings.GetAssignableFrom<IProjectSpecificSettings>();
            foreach (var projectSpecificSetting in projectSpecificSettings)
            {
                // Only keys starting with the old name plus a separator are renamed; with '/' as
                // separator and old name "Old", "Old/App" becomes "New/App".
                var identifierNewIdentifierKeys =
                    projectSpecificSetting.SettingsKeys.Where(key => key.StartsWith(oldSolutionName + Path.DirectorySeparatorChar))
                        .ToDictionary(key => key, key => newSolutionName + key.Substring(oldSolutionName.Length));

                foreach (var identifierNewIdentifierKey in identifierNewIdentifierKeys)
                {
                    projectSpecificSetting.UpdateSettingsIdentifier(identifierNewIdentifierKey.Key, identifierNewIdentifierKey.Value);
                }
            }
        }

        public static ISettings CreateDefaultSettings(this IEnumerable<TypeRegistration> settingTypes)
        {
            // Each registered type receives a freshly created default instance.
            var sett = new SettingsImplementation();

            foreach (var typeRegistration in settingTypes)
            {
                var newDefaultInstance = typeRegistration.Type.CreateDefaultSettingsObject();
                sett.Set(typeRegistration.Type, newDefaultInstance);
            }

            return sett;
        }

        public static T GetClonedObject<T>(this ISettings settings) where T : class
        {
            var sourceValue = settings.Get<T>();

            // A null stored value throws at GetType. A null result means the type is neither
            // data-contract attributed nor IXmlSerializable, not that the setting is missing.
            if (IsDataContractAttributedType(sourceValue.GetType()) || sourceValue is IXmlSerializable)
            {
                var serializer = new DataContractSerializer(sourceValue.GetType());

                using (var stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, sourceValue);
                    stream.Seek(0, SeekOrigin.Begin);

                    return serializer.ReadObject(stream) as T;
                }
            }

            return null;
        }

        private static bool IsDataContractAttributedType(Type type)
        {
            return type.GetCustomAttributes(typeof(DataContractAttribute), false).Length > 0;
        }
    }
}
