/*
 * Returns the 'Resources' folder next to the running assembly. The assembly's directory is
 * computed lazily, once per service instance, and then reused.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;

namespace Telerik.BlackDragon.Client.Intellisense
{
    [Export(typeof(IResourcesService))]
    internal class ResourcesService : IResourcesService
    {
        private readonly Lazy<string> extensionRootFolderLazy = new Lazy<string>(() =>
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        });

        public string GetExtensionResourcesFolder()
        {
            return Path.Combine(this.extensionRootFolderLazy.Value, "Resources");
        }
    }
}
