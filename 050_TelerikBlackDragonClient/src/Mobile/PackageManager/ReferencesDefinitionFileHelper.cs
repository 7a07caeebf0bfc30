/*
 * Reads and writes TypeScript triple-slash reference lines of the form /// <reference path="..."
 * /> in a definition file, and makes sure a .abreferences.d.ts file exists in a project.
 * FormatDefinitionReference builds every line that AppendReferences and SetReferences write, and
 * ParseExistingReferences recognizes that same shape, so written paths can be read back. All file
 * access goes through the injected IFileSystemHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Telerik.BlackDragon.Client.Mobile.Core;
using Telerik.BlackDragon.Common.IO;
using VSTools = Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Client.WelmelinProject;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    [Export(typeof(IReferencesDefinitionFileHelper))]
    public class ReferencesDefinitionFileHelper : IReferencesDefinitionFileHelper
    {
        private const string ReferencePathGroupName = "referencePath";
        /// <summary>
        /// Anchored at the start of the line, so an indented line does not match. Spaces are
        /// allowed before the equals sign but not after it, and the greedy group runs to the last
        /// quote that comes before "/&gt;".
        /// </summary>
        private const string JsReferenceRegexPattern = @"^///\s*<reference\s*path\s*=""(?<referencePath>.*)""\s*/>";
        private readonly IFileSystemHelper fileSystemHelper;

        [ImportingConstructor]
        public ReferencesDefinitionFileHelper(IFileSystemHelper fileSystemHelper)
        {
            this.fileSystemHelper = fileSystemHelper;
        }

        /// <summary>
        /// Adds one reference line per path after the existing content. Paths already in the file
        /// are not checked, so duplicates can build up.
        /// </summary>
        public void AppendReferences(string referencesDefinitionFilePath, IEnumerable<string> newReferences)
        {
            using (StreamWriter writer = this.fileSystemHelper.AppendText(referencesDefinitionFilePath))
            {
                foreach (var newReference in newReferences)
                {
                    var referenceLine = FormatDefinitionReference(newReference);
                    writer.WriteLine(referenceLine);
                }
            }
        }

        /// <summary>
        /// Replaces the whole file content, so an empty sequence leaves the file with empty text.
        /// </summary>
        public void SetReferences(string referencesDefinitionFilePath, IEnumerable<string> newReferences)
        {
            var sb = new StringBuilder();
            foreach (var newReference in newReferences)
            {
                var referenceLine = FormatDefinitionReference(newReference);
                sb.AppendLine(referenceLine);
            }

            this.fileSystemHelper.WriteAllText(referencesDefinitionFilePath, sb.ToString());
        }

        public string EnsureReferenceDefinitionsFileAddedToProject(IWelmelinProject project)
        {
            var fileName = Path.Combine(project.FileSystemReference.Path, ".abreferences.d.ts");
            this.fileSystemHelper.EnsureFileExists(fileName);

            // The file sits at the project root. It is added to the project and dirty files are
            // saved before its full path is returned to the caller.
            var newFileRef = FileSystemReference.FromPath(fileName);
            project.AddFileToProject(newFileRef);
            VSTools.Utilities.SaveDirtyFiles();

            return fileName;
        }

        /// <summary>
        /// Returns the captured paths in file order and keeps duplicates, skipping lines that do
        /// not match. For example, /// &lt;reference path="lib/a.d.ts" /&gt; yields lib/a.d.ts.
        /// </summary>
        public IEnumerable<string> ParseExistingReferences(string referencesDefinitionFilePath)
        {
            var references = new List<string>();
            using (Stream referenceDefinitionFileStream = this.fileSystemHelper.OpenFile(referencesDefinitionFilePath))
            using (var streamReader = new StreamReader(referenceDefinitionFileStream))
            {
                string currentLine = streamReader.ReadLine();
                while (currentLine != null)
                {
                    Match match = Regex.Match(currentLine, JsReferenceRegexPattern);
                    if (match.Success)
                    {
                        var referencePath = match.Groups[ReferencePathGroupName].Value;
                        references.Add(referencePath);
                    }

                    currentLine = streamReader.ReadLine();
                }
            }

            return references;
        }

        private static string FormatDefinitionReference(string newReference)
        {
            return String.Format("/// <reference path=\"{0}\" />", newReference);

        }
    }
}
