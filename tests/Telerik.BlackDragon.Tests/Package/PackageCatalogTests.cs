/*
 * Checks two pieces of the catalog that the package builds. PartsFor fakes a DTE reporting a given
 * version and hands it to VSEnvironment's non-public static Initialize. It then lists the IPart
 * exports that a VSVersionFilteringCatalog lets through from three test parts. The second test
 * fills a temporary folder with copies of a DLL, a nested copy and a text file, and records each
 * path FilteringDirectoryCatalog offers its filter. Only top-level DLLs should be offered, and
 * only the accepted ones should become catalogs.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Filtering;
using Xunit;
using Telerik.BlackDragon.Tests.Fakes;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// The rules of the catalog that the VS package's container is built over: the DLLs of the
    /// package's folder, less the parts tagged for other IDE versions.
    /// </summary>
    public class PackageCatalogTests
    {
        /// <summary>
        /// An empty contract, so the IPart exports in each run are exactly these three test parts.
        /// </summary>
        public interface IPart
        {
        }

        [Export(typeof(IPart))]
        public class AnyVersionPart : IPart
        {
        }

        /// <summary>
        /// Tagged for VS11 alone: present in the 11.0 run, absent in the 14.0 run.
        /// </summary>
        [Export(typeof(IPart))]
        [PartMetadata(VSVersionCompositionConstants.MetadataName, VisualStudioVersions.VS11)]
        public class Vs11Part : IPart
        {
        }

        /// <summary>
        /// The flags are combined, so the part matches either version; only the 14.0 run, which
        /// counts as 12, keeps it.
        /// </summary>
        [Export(typeof(IPart))]
        [PartMetadata(VSVersionCompositionConstants.MetadataName, VisualStudioVersions.VS10 | VisualStudioVersions.VS12)]
        public class Vs10And12Part : IPart
        {
        }
        /// <summary>
        /// Sorted type names keep the assertions independent of export order.
        /// </summary>
        private static string[] PartsFor(string ideVersion)
        {
            // Every DTE member other than the Version getter answers "Community"; Version answers
            // the given string.
            var dte = Answers<EnvDTE.DTE>.With(call => call.MethodName == "get_Version" ? ideVersion : "Community");
            // Initialize is non-public and static, so it is called by reflection with a null
            // target and the fake DTE as its only argument.
            typeof(VSEnvironment).GetMethod("Initialize", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { dte });

            var parts = new TypeCatalog(typeof(AnyVersionPart), typeof(Vs11Part), typeof(Vs10And12Part));
            // The filtering catalog wraps the type catalog; AnyVersionPart carries no version
            // metadata and passes in both runs.
            using (var container = new CompositionContainer(new VSVersionFilteringCatalog(parts)))
            {
                return container.GetExportedValues<IPart>().Select(part => part.GetType().Name).OrderBy(name => name).ToArray();
            }
        }

        [Fact]
        public void TakesThePartsTaggedForTheRunningIdeVersion()
        {
            // 11.0 keeps Vs11Part and drops Vs10And12Part, whose flags lack VS11.
            Assert.Equal(new[] { "AnyVersionPart", "Vs11Part" }, PartsFor("11.0"));

            // Any version after 12 counts as 12.
            Assert.Equal(new[] { "AnyVersionPart", "Vs10And12Part" }, PartsFor("14.0.25420.1"));
        }

        [Fact]
        public void ReadsOnlyTheDllsDirectlyInThePackageFolderThatPassTheFilter()
        {
            // A fresh random folder, so no files left from an earlier run can be offered to the
            // filter.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "Nested"));
            var assembly = typeof(FilteringDirectoryCatalog).Assembly.Location;
            File.Copy(assembly, Path.Combine(folder, "Kept.dll"));
            File.Copy(assembly, Path.Combine(folder, "Excluded.dll"));
            // The nested copy checks that subfolders are not searched; the text file checks that
            // only DLLs are offered.
            File.Copy(assembly, Path.Combine(folder, "Nested", "Nested.dll"));
            File.WriteAllText(Path.Combine(folder, "Readme.txt"), string.Empty);

            var offered = new List<string>();
            // The filter records every path it is asked about and rejects only Excluded.dll.
            var catalog = new FilteringDirectoryCatalog(folder, path =>
            {
                offered.Add(path);
                return Path.GetFileName(path) != "Excluded.dll";
            });

            // Both top-level DLLs reach the filter; the list is sorted because the order of
            // offering is not asserted.
            Assert.Equal(new[] { Path.Combine(folder, "Excluded.dll"), Path.Combine(folder, "Kept.dll") }, offered.OrderBy(path => path));
            // Only Kept.dll passed the filter, so exactly one child catalog is built.
            Assert.Single(catalog.Catalogs);
        }
    }
}
