namespace Telerik.BlackDragon.Common.Settings
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Linq;
    using Telerik.BlackDragon.Common.IO;
    using Telerik.BlackDragon.Common.Settings.Implementations;

    /// <summary>
    /// Stores settings as one XML document: a root element holding one element per setting object, named after its
    /// type. Only what differs from a type's default instance is written, and what is read is merged onto a default
    /// instance, so members the file lacks keep their defaults. Elements of types not registered are kept as they are.
    /// Subclasses decide where the document lives.
    /// </summary>
    public abstract class SettingsStorageProviderBase : ISettingsStorageProvider
    {
        private const string RootElementName = "Settings";

        private readonly ConcurrentDictionary<string, object> syncRoots = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        protected SettingsStorageProviderBase(ISettingsDiffMergeService settingsDiffMergeService)
        {
            this.SettingsDiffMergeService = settingsDiffMergeService;
        }

        protected ISettingsDiffMergeService SettingsDiffMergeService { get; private set; }

        public async Task<ISettings> LoadSettings(string settingsFilePath, IEnumerable<TypeRegistration> settingTypes)
        {
            var contents = await this.LoadSettingsFileCore(settingsFilePath);
            if (contents == null)
            {
                return settingTypes.CreateDefaultSettings();
            }

            using (var stream = contents.OpenRead())
            using (var reader = XmlReader.Create(stream))
            {
                return this.DeserializeSettings(reader, settingTypes);
            }
        }

        public Task SaveSettings(string settingsFilePath, ISettings settings, IEnumerable<TypeRegistration> settingTypes)
        {
            var text = new StringBuilder();
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
            {
                this.SerializeSettings(writer, settings, settingTypes);
            }

            return this.SaveSettingsCore(settingsFilePath, text.ToString());
        }

        public ISettings DeserializeSettings(XmlReader xmlReader, IEnumerable<TypeRegistration> settingTypes)
        {
            var registrations = settingTypes.ToArray();
            var settings = new SettingsImplementation();
            // Layout whitespace would stand between the members that the serializer reads.
            var document = XDocument.Load(XmlReader.Create(xmlReader, new XmlReaderSettings { IgnoreWhitespace = true }));
            foreach (var element in document.Root.Elements())
            {
                settings.SetUnknown(element.Name.LocalName, element);
            }

            // Known elements move from the unknown ones to their types; the other types get defaults.
            settings.RegisterTypes(registrations, this);
            return settings;
        }

        public void SerializeSettings(XmlWriter writer, ISettings settings, IEnumerable<TypeRegistration> settingTypes)
        {
            writer.WriteStartElement(RootElementName);
            foreach (var registration in settingTypes)
            {
                var type = registration.Type;
                if (!settings.Contains(type))
                {
                    continue;
                }

                var difference = this.SettingsDiffMergeService.Diff(type.CreateDefaultSettingsObject(), settings.Get(type));
                if (difference != null)
                {
                    CreateSerializer(type).WriteObject(writer, difference);
                }
            }

            foreach (var unknownObject in settings.GetAllUnknownObjects())
            {
                var element = unknownObject.Value as XElement;
                if (element != null)
                {
                    element.WriteTo(writer);
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads a stored element as the given type, merged onto the type's default instance; null when the element
        /// does not hold that type.
        /// </summary>
        public object GetDeserializedObject(object element, Type type)
        {
            var xml = element as XElement;
            if (xml == null || xml.Name.LocalName != type.Name)
            {
                return null;
            }

            object stored;
            try
            {
                using (var reader = xml.CreateReader())
                {
                    stored = CreateSerializer(type).ReadObject(reader);
                }
            }
            catch (SerializationException)
            {
                return null;
            }

            return this.SettingsDiffMergeService.Merge(type.CreateDefaultSettingsObject(), stored);
        }

        public object GetSyncRoot(string settingsFilePath)
        {
            return this.syncRoots.GetOrAdd(settingsFilePath, key => new object());
        }

        protected abstract Task SaveSettingsCore(string path, string contents);

        protected abstract Task<IFileContents> LoadSettingsFileCore(string path);

        private static DataContractSerializer CreateSerializer(Type type)
        {
            return new DataContractSerializer(type, type.Name, string.Empty);
        }
    }
}
