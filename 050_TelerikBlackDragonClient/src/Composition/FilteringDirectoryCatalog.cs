/*
 * An aggregate MEF catalog made of one assembly catalog for each DLL in a folder that passes a
 * caller-supplied predicate.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;

namespace Telerik.BlackDragon.Client.Composition
{
    public class FilteringDirectoryCatalog : AggregateCatalog
    {
        public FilteringDirectoryCatalog(string directory, Func<string, bool> filter)
        {
            this.Initialize(directory, filter);
        }

        private void Initialize(string directory, Func<string, bool> filter)
        {
            // GetFiles searches only the top folder, and the filter receives each full path; every
            // accepted file becomes its own AssemblyCatalog.
            foreach (var assemblyFile in Directory.GetFiles(directory, "*.dll").Where(filter))
            {
                this.Catalogs.Add(new AssemblyCatalog(assemblyFile));
            }
        }
    }
}
