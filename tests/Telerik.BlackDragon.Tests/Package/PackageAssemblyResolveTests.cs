using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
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

            // An assembly of the package's folder that nothing has loaded yet.
            var name = "PackageProbe" + Guid.NewGuid().ToString("N");
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, packageFolder);
            builder.DefineDynamicModule(name, name + ".dll");
            builder.Save(name + ".dll");

            var resolved = resolve(null, new ResolveEventArgs(name + ", Version=99.0.0.0, Culture=neutral, PublicKeyToken=null"));

            Assert.NotNull(resolved);
            Assert.Equal(name, resolved.GetName().Name);
            Assert.Equal(Path.Combine(packageFolder, name + ".dll"), resolved.Location, StringComparer.OrdinalIgnoreCase);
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
