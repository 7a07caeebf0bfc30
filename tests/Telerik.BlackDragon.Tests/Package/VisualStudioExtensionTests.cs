using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Identifiers;
using Xunit;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// What joins the package to Visual Studio: its command table (050 src/SelnoRex.vsct), where a [MenuCommand]
    /// shows only if a button has its id in the command set of WelmelinMenuIdentifiers, its extension manifest and its
    /// registration.
    /// </summary>
    public class VisualStudioExtensionTests
    {
        private static readonly XNamespace Vsct = "http://schemas.microsoft.com/VisualStudio/2005-10-18/CommandTable";
        private static readonly XNamespace Vsix = "http://schemas.microsoft.com/developer/vsx-schema/2011";

        [Fact]
        public void EveryMenuCommandOfThePackageHasItsButtonAndEveryButtonIsNamedByTheCode()
        {
            var table = XDocument.Load(Path.Combine(RepositoryRoot(), "050_TelerikBlackDragonClient", "src", "SelnoRex.vsct"));
            var symbols = table.Descendants(Vsct + "GuidSymbol").ToDictionary(symbol => (string)symbol.Attribute("name"));
            Assert.Equal(new Guid(SelnoRexIdentifiers.SelnoRexGuid), new Guid((string)symbols["guidSelnoRexPkg"].Attribute("value")));
            Assert.Equal(WelmelinMenuIdentifiers.SelnoRexCommandSet, new Guid((string)symbols["guidSelnoRexCmdSet"].Attribute("value")));

            var ids = symbols["guidSelnoRexCmdSet"].Elements(Vsct + "IDSymbol")
                .ToDictionary(symbol => (string)symbol.Attribute("name"), symbol => Convert.ToInt32((string)symbol.Attribute("value"), 16));
            var buttons = table.Descendants(Vsct + "Button")
                .Where(button => (string)button.Attribute("guid") == "guidSelnoRexCmdSet")
                .Select(button => ids[(string)button.Attribute("id")])
                .ToArray();

            var menuCommands = TypesOf(typeof(MenuCommandAttribute).Assembly)
                .SelectMany(type => type.GetCustomAttributes<MenuCommandAttribute>(false))
                .Select(command => command.CommandId)
                .ToArray();
            Assert.NotEmpty(menuCommands);
            Assert.Empty(menuCommands.Except(buttons));

            // A symbol named after an identifier of the code has its value; a button that no built command has is
            // one of those identifiers (the config-file, node and debug-target commands).
            var named = typeof(WelmelinMenuIdentifiers).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                .Where(field => field.IsLiteral)
                .ToDictionary(field => field.Name, field => (int)field.GetRawConstantValue());
            Assert.All(ids.Where(id => named.ContainsKey(id.Key)), id => Assert.Equal(named[id.Key], id.Value));
            Assert.Empty(buttons.Except(menuCommands).Except(named.Values));
        }

        [Fact]
        public void TheManifestNamesEveryAssemblyThatTheSolutionBuildsIntoThePackageFolder()
        {
            var root = RepositoryRoot();
            var output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var packageFolder = Path.Combine(root, "050_TelerikBlackDragonClient", "bin", output.Parent.Name, output.Name);

            // The projects of the parts and of the stand-ins, each named by its AssemblyName and OutputType.
            var built = Directory.GetDirectories(root).Concat(Directory.GetDirectories(Path.Combine(root, "stubs")))
                .SelectMany(folder => Directory.GetFiles(folder, "*.csproj"))
                .Select(project => XDocument.Load(project).Descendants().ToLookup(property => property.Name.LocalName, property => property.Value))
                .Select(properties => properties["AssemblyName"].First() + (properties["OutputType"].Any(type => type.Contains("Exe")) ? ".exe" : ".dll"))
                .Where(file => File.Exists(Path.Combine(packageFolder, file)));

            var manifest = XDocument.Load(Path.Combine(root, "050_TelerikBlackDragonClient", "source.extension.vsixmanifest"));
            var named = manifest.Descendants(Vsix + "Asset")
                .Where(asset => (string)asset.Attribute("Type") == "Microsoft.VisualStudio.Assembly")
                .Select(asset => (string)asset.Attribute("Path"));
            Assert.Equal(built.OrderBy(file => file), named.OrderBy(file => file));
        }

        /// <summary>
        /// Visual Studio 2019 and later auto-load a package only in the background: the registration (the pkgdef that
        /// the package's attributes write) says it allows that, both auto-load contexts ask for it, and the package is
        /// one that Visual Studio initializes asynchronously.
        /// </summary>
        [Fact]
        public void ThePackageIsRegisteredToAutoLoadInTheBackgroundWithAndWithoutASolution()
        {
            var package = typeof(FilteringDirectoryCatalog).Assembly.GetType("Telerik.BlackDragon.Client.SelnoRex", true);

            Assert.True(package.GetCustomAttribute<PackageRegistrationAttribute>().AllowsBackgroundLoading);
            var autoLoads = package.GetCustomAttributes<ProvideAutoLoadAttribute>().ToDictionary(autoLoad => autoLoad.LoadGuid, autoLoad => autoLoad.Flags);
            Assert.Equal(
                new[] { new Guid(UIContextGuids80.NoSolution), new Guid(UIContextGuids80.SolutionExists) }.ToDictionary(context => context, context => PackageAutoLoadFlags.BackgroundLoad),
                autoLoads);
            Assert.True(typeof(IAsyncLoadablePackageInitialize).IsAssignableFrom(package));
        }

        internal static Type[] TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException x)
            {
                return x.Types.Where(type => type != null).ToArray();
            }
        }

        internal static string RepositoryRoot()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "BlackDragon.sln")))
            {
                folder = folder.Parent;
            }

            return folder.FullName;
        }
    }
}
