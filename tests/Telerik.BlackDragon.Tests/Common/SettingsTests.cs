/*
 * Tests how settings are stored. Solution-user settings are written as their difference from the
 * defaults and merged back over the defaults on load. Sections of types not yet registered are
 * kept through a save and turned into typed objects once their type is registered. An old-style
 * settings file name is moved to the new name, and target suffixes in file names are parsed. Small
 * subclasses supply real file-system reads, writes, existence checks and renames to the base
 * services, so each test works on files in a fresh temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.Settings;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.Settings;
using Xunit;

namespace Telerik.BlackDragon.Tests.Common
{
    public class SettingsTests
    {
        /// <summary>
        /// The empty data contract namespace lets the hand-written XML in the second test, which
        /// has no namespace, bind to this type. TabSize defaults to 4 and Theme to null.
        /// </summary>
        [DataContract(Namespace = "")]
        public class EditorSettings : ISettingObject
        {
            [DataMember]
            public int TabSize = 4;

            [DataMember]
            public string Theme;
        }

        /// <summary>
        /// The base class, given a diff/merge service, handles what is written and how it is read
        /// back. This subclass only performs the file I/O, synchronously, and returns completed
        /// tasks.
        /// </summary>
        private class FileSettingsStorageProvider : SettingsStorageProviderBase
        {
            public FileSettingsStorageProvider()
                : base(new SettingsDiffMergeService())
            {
            }

            protected override Task SaveSettingsCore(string path, string contents)
            {
                File.WriteAllText(path, contents);
                // A completed Task<int> serves as the completed Task the override must return.
                return Task.FromResult(0);
            }

            protected override Task<IFileContents> LoadSettingsFileCore(string path)
            {
                return Task.FromResult(FileContents.FromFilePath(path));
            }
        }

        /// <summary>
        /// Keeps registrations in the order they arrive. The event is raised after the add, so a
        /// handler already sees the new entry in RegisteredTypes.
        /// </summary>
        private class TypeRegistry : ISettingsTypeRegistry
        {
            private readonly List<TypeRegistration> registeredTypes = new List<TypeRegistration>();

            public event EventHandler<EventArgs<TypeRegistration>> TypeRegistered;

            public IEnumerable<TypeRegistration> RegisteredTypes
            {
                get { return this.registeredTypes; }
            }

            public void RegisterType(TypeRegistration registration)
            {
                this.registeredTypes.Add(registration);
                this.TypeRegistered?.Invoke(this, new EventArgs<TypeRegistration>(registration));
            }
        }

        /// <summary>
        /// Exposes the base class's protected save and load so the tests can call them, and
        /// supplies the existence check and rename that GetSolutionSettingsPath uses.
        /// </summary>
        private class SolutionSettingsService : SolutionSettingsServiceBase
        {
            public SolutionSettingsService(ISettingsTypeRegistry registry)
                : base(new FileSettingsStorageProvider(), registry)
            {
            }

            public Task Save(ISettings settings, string path)
            {
                return this.SaveSolutionUserSettingsCore(settings, path);
            }

            public Task<ISettings> Load(string path)
            {
                return this.LoadSolutionSettings(path);
            }

            protected override bool CheckFileExistence(string filePath)
            {
                return File.Exists(filePath);
            }

            protected override void RenameSettingsFile(string oldSettingsPath, string newSettingsPath)
            {
                File.Move(oldSettingsPath, newSettingsPath);
            }
        }

        /// <summary>
        /// The random parent folder keeps tests apart, and the last folder segment is always
        /// "MySolution". The old file name in the third test is built from that segment.
        /// </summary>
        private static string CreateFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "MySolution");
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public async Task SolutionUserSettingsAreStoredAsTheirDifferenceFromTheDefaults()
        {
            var registry = new TypeRegistry();
            registry.RegisterType(new TypeRegistration(typeof(SolutionSettings), SettingScope.SolutionUser));
            registry.RegisterType(new TypeRegistration(typeof(EditorSettings), SettingScope.User));
            var service = new SolutionSettingsService(registry);
            var path = service.GetSolutionSettingsPath(CreateFolder());
            // One default object is created for each registered type; this is the baseline the
            // saved file is compared against.
            var settings = SettingsExtensions.CreateDefaultSettings(registry.RegisteredTypes);
            settings.Get<SolutionSettings>().StartUpProject = "App";
            settings.Get<EditorSettings>().TabSize = 2;

            await service.Save(settings, path);
            var loaded = await service.Load(path);

            var text = File.ReadAllText(path);
            Assert.Contains("App", text);
            Assert.DoesNotContain("Debug", text);
            Assert.DoesNotContain("EditorSettings", text);
            Assert.Equal("App", loaded.Get<SolutionSettings>().StartUpProject);
            Assert.Equal("Debug", loaded.Get<SolutionSettings>().BuildConfiguration);
            Assert.False(loaded.Contains(typeof(EditorSettings)));
        }

        [Fact]
        public async Task StoredSettingsOfTypesRegisteredLaterAreKeptAndTakenUpOnRegistration()
        {
            var path = Path.Combine(CreateFolder(), "user-settings.xml");
            File.WriteAllText(path, "<Settings><EditorSettings><TabSize>8</TabSize></EditorSettings><Other><X>1</X></Other></Settings>");
            var storage = new FileSettingsStorageProvider();

            // With no types registered, the EditorSettings section is not available as a typed
            // object but is still held by the loaded settings.
            var settings = await storage.LoadSettings(path, new TypeRegistration[0]);
            Assert.False(settings.Contains(typeof(EditorSettings)));
            // Saving with no registrations writes the held sections back; the later load and
            // registration rely on TabSize 8 surviving this round trip.
            await storage.SaveSettings(path, settings, new TypeRegistration[0]);

            var editor = new[] { new TypeRegistration(typeof(EditorSettings), SettingScope.User) };
            settings = await storage.LoadSettings(path, new TypeRegistration[0]);
            // Registration turns the stored section into an EditorSettings with TabSize 8. Theme,
            // which was absent from the XML, comes back null rather than being set. "Other", which
            // is still unregistered, stays unknown.
            settings.RegisterTypes(editor, storage);

            Assert.Equal(8, settings.Get<EditorSettings>().TabSize);
            Assert.Null(settings.Get<EditorSettings>().Theme);
            Assert.Equal(new[] { "Other" }, settings.GetAllUnknownObjects().Select(x => x.Key));
        }

        [Fact]
        public void TheOldSettingsFileNameIsMovedOnlyWhenTheNewOneIsMissing()
        {
            var folder = CreateFolder();
            var oldPath = Path.Combine(folder, "MySolution.user-settings.xml");
            File.WriteAllText(oldPath, "old");
            var service = new SolutionSettingsService(new TypeRegistry());

            var path = service.GetSolutionSettingsPath(folder);

            Assert.Equal(Path.Combine(folder, ".user-settings.xml"), path);
            Assert.Equal("old", File.ReadAllText(path));
            File.WriteAllText(oldPath, "older");
            service.GetSolutionSettingsPath(folder);
            Assert.Equal("old", File.ReadAllText(path));
        }

        [Fact]
        public void TargetSuffixesAreReadFromTheEndOfTheName()
        {
            var handler = new TargetHandlerFactory().GetMultipleTargetsHandler(new[] { "Debug", "Release" });

            Assert.Equal(new[] { "Debug", "iOS" }, handler.GetTargets("app.ios.debug.xml"));
            Assert.Equal("app.xml", handler.StripTargets("app.ios.debug.xml"));
            Assert.True(handler.CanTarget("app.ios.debug.xml", DevicePlatform.iOS, "Debug"));
            Assert.False(handler.CanTarget("app.ios.debug.xml", DevicePlatform.Android, "Debug"));
            Assert.True(handler.CanTarget("app.xml", DevicePlatform.Android));
        }
    }
}
