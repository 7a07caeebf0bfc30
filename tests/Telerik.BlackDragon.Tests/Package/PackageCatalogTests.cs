using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telerik.BlackDragon.Client.Composition;
using Xunit;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// The rules of the catalog that the VS package's container is built over: the DLLs of the
    /// package's folder, less the parts tagged for other IDE versions.
    /// </summary>
    public class PackageCatalogTests
    {
        [Fact]
        public void ReadsOnlyTheDllsDirectlyInThePackageFolderThatPassTheFilter()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "Nested"));
            var assembly = typeof(FilteringDirectoryCatalog).Assembly.Location;
            File.Copy(assembly, Path.Combine(folder, "Kept.dll"));
            File.Copy(assembly, Path.Combine(folder, "Excluded.dll"));
            File.Copy(assembly, Path.Combine(folder, "Nested", "Nested.dll"));
            File.WriteAllText(Path.Combine(folder, "Readme.txt"), string.Empty);

            var offered = new List<string>();
            var catalog = new FilteringDirectoryCatalog(folder, path =>
            {
                offered.Add(path);
                return Path.GetFileName(path) != "Excluded.dll";
            });

            Assert.Equal(new[] { Path.Combine(folder, "Excluded.dll"), Path.Combine(folder, "Kept.dll") }, offered.OrderBy(path => path));
            Assert.Single(catalog.Catalogs);
        }
    }
}
