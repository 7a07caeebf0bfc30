using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Telerik.BlackDragon.Client.Composition;
using Xunit;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// While the package composes its parts, the domain's assembly resolve handler finds the
    /// assemblies the IDE can't in the package's folder. The bootstrapper's constructor needs the
    /// IDE's DTE and its Run needs WPF's Application, so the handler is taken from an
    /// uninitialized bootstrapper, the way Run hooks it to AppDomain.AssemblyResolve.
    /// </summary>
    public class PackageAssemblyResolveTests
    {
        /// <summary>
        /// The package class (its name is also a namespace of another part, so it is taken from
        /// the package's assembly by name).
        /// </summary>
        private static readonly Type PackageType = typeof(FilteringDirectoryCatalog).Assembly.GetType("Telerik.BlackDragon.Client.SelnoRex", true);

        private static ResolveEventHandler ResolveHandler()
        {
            var package = FormatterServices.GetUninitializedObject(PackageType);
            var bootstrapperType = PackageType.Assembly.GetType("Telerik.BlackDragon.Client.Bootstrapping.PackageBootstrapper", true);
            var bootstrapper = FormatterServices.GetUninitializedObject(bootstrapperType);
            bootstrapperType.GetField("bootstrapPackage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bootstrapper, package);
            return (ResolveEventHandler)Delegate.CreateDelegate(typeof(ResolveEventHandler), bootstrapper, "OnAssemblyResolveDuringBootstrap");
        }

        [Fact]
        public void ResolvesAnyVersionOfAnAssemblyInThePackageFolderBySimpleName()
        {
            var resolve = ResolveHandler();
            var packageFolder = (string)PackageType.GetProperty("ExtensionRootFolder").GetValue(FormatterServices.GetUninitializedObject(PackageType));

            // The package's folder holds the other parts (the test runner may have copied the
            // package's assembly alone into a folder of its own).
            var partFile = Path.Combine(packageFolder, "Telerik.BlackDragon.Client.Core.dll");
            if (!File.Exists(partFile))
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Telerik.BlackDragon.Client.Core.dll"), partFile);
            }

            var resolved = resolve(null, new ResolveEventArgs("Telerik.BlackDragon.Client.Core, Version=99.0.0.0, Culture=neutral, PublicKeyToken=null"));

            Assert.NotNull(resolved);
            Assert.Equal("Telerik.BlackDragon.Client.Core", resolved.GetName().Name);
        }

        [Fact]
        public void LeavesSatelliteResourcesAndAssembliesOutsideTheFolderToTheDefaultProbing()
        {
            var resolve = ResolveHandler();

            Assert.Null(resolve(null, new ResolveEventArgs("Telerik.BlackDragon.Client.Core.resources, Version=1.0.0.0, Culture=de")));
            Assert.Null(resolve(null, new ResolveEventArgs("Not.In.The.Package.Folder, Version=1.0.0.0")));
        }
    }
}
