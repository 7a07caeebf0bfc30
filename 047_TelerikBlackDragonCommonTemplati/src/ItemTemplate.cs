/*
 * Expands a zipped item template into the folder of one target item. The constructor splits the
 * item path into a file name and a directory, and the directory becomes RootDirectoryPath.
 * GetArguments builds the standard item and project arguments from these, then adds any extra
 * arguments from the expansion data. Reading the archive and writing files is inherited from
 * TemplateBase.
 */
using System.Collections.Generic;
using System.IO;

using Telerik.BlackDragon.Common.Data;

using SharpCompress.Archives;
using SharpCompress.Archives.Zip;

namespace Telerik.BlackDragon.Common.Templating
{
    public class ItemTemplate : TemplateBase
    {
        /// <summary>
        /// Raw zip bytes. Each GetTemplatePackage call wraps them in a new MemoryStream, but
        /// TemplateBase caches the archive it returns.
        /// </summary>
        private readonly byte[] packageContents;
        private readonly string projectName;
        private readonly ItemTemplateExpansionData expansionData;
        private readonly string fileName;

        public ItemTemplate(byte[] packageContents, string projectName, string itemPath, ItemTemplateExpansionData expansionData)
        {
            this.packageContents = packageContents;
            this.projectName = projectName;
            this.expansionData = expansionData;
            // System.IO.Path is written out in full because the namespace's own Path class would
            // be chosen otherwise.
            this.fileName = System.IO.Path.GetFileName(itemPath);
            this.RootDirectoryPath = System.IO.Path.GetDirectoryName(itemPath);
        }

        protected override IArchive GetTemplatePackage()
        {
            var archive = ZipArchive.Open(new MemoryStream(this.packageContents));
            return archive;
        }

        protected override IEnumerable<TemplateArgument> GetArguments()
        {
            // For "My Page.xaml.cs", the name without extension is "My Page.xaml", and the safe
            // type name becomes "My_Page". fileinputextension is then ".cs".
            string safeItemName = TemplateHelper.ConvertToSafeTypeName(System.IO.Path.GetFileNameWithoutExtension(this.fileName));

            yield return new TemplateArgument("itemname", this.fileName);
            yield return new TemplateArgument("projectname", this.projectName);
            yield return new TemplateArgument("safeprojectname", TemplateHelper.ConvertToSafeProjectName(this.projectName));
            yield return new TemplateArgument("safeitemname", safeItemName);
            yield return new TemplateArgument("safeitemrootname", safeItemName);
            yield return new TemplateArgument("fileinputname", System.IO.Path.GetFileNameWithoutExtension(this.fileName));
            yield return new TemplateArgument("fileinputextension", System.IO.Path.GetExtension(this.fileName));

            // Caller arguments follow the built-in ones, and a null collection adds nothing.
            if (this.expansionData.Arguments != null)
            {
                foreach (var kvp in this.expansionData.Arguments)
                {
                    yield return new TemplateArgument(kvp.Key, kvp.Value);
                }
            }
        }
    }
}
