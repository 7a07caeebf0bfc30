/*
 * Static helpers for template metadata and for name cleaning. The name converters turn user text
 * into identifiers by replacing disallowed characters with underscores and prefixing digits that
 * would start a segment. GetTemplate reads an archive's single .vstemplate and copies its
 * TemplateData into a TemplateData subclass, adding fields specific to project or item templates.
 * ExtractVSTemplate does the XML deserialization and is also used by TemplateBase.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

using SharpCompress.Archives;
using SharpCompress.Archives.Zip;

using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Templating.VisualStudio;

namespace Telerik.BlackDragon.Common.Templating
{
    public static class TemplateHelper
    {
        public const string ProjectNameArgument = "projectname";

        /// <summary>
        /// Keeps only the text before the first dot. If that part is empty, as in ".foo", the
        /// result is "_". Otherwise spaces become underscores before the project-name rules run.
        /// </summary>
        public static string ConvertToSafeTypeName(string text)
        {
            string[] parts = text.Split(new char[]{'.'});
            string firstPart = parts[0];
            if (string.IsNullOrEmpty(firstPart))
            {
                return "_";
            }

            firstPart = firstPart.Replace(' ', '_');
            return ConvertToSafeProjectName(firstPart);
        }

        /// <summary>
        /// Characters that are not letters, digits or dots become '_'. A digit at the start or
        /// after a dot, and a dot at the start, get a '_' in front. For example, "1st.2nd app"
        /// becomes "_1st._2nd_app", and null or empty text gives "_".
        /// </summary>
        public static string ConvertToSafeProjectName(string text)
        {
            char c = '_';
            if (string.IsNullOrEmpty(text))
            {
                return "_";
            }

            var stringBuilder = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (ch == c || ShouldEscape(ch))
                {
                    stringBuilder.Append(c);
                }
                else
                {
                    if (ShouldPrependEscape(text, i))
                    {
                        stringBuilder.Append(c);
                    }
                    stringBuilder.Append(text[i]);
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Removes every dot and underscore, then adds "the" when the result does not start with a
        /// letter. "_1st._2nd_app" becomes "the1st2ndapp", and an empty result becomes "the".
        /// </summary>
        public static string ConvertToSafeAppIdentifierName(string safeProjectName)
        {
            safeProjectName = safeProjectName.Replace(".", string.Empty).Replace("_", string.Empty);

            if (!char.IsLetter(safeProjectName.FirstOrDefault()))
            {
                return "the" + safeProjectName;
            }

            return safeProjectName;
        }

        private static bool ShouldPrependEscape(string text, int i)
        {
            char c = text[i];
            if (Char.IsDigit(c))
            {
                if (i == 0)
                {
                    return true;
                }

                char previousChar = text[i - 1];
                if (previousChar == '.')
                {
                    return true;
                }
            }
            else if (c == '.' && i == 0)
            {
                return true;
            }
            return false;
        }

        private static bool ShouldEscape(char ch)
        {
            return !char.IsLetterOrDigit(ch) && ch != '.';
        }

        /// <summary>
        /// Builds view data from the archive in templateInfo. Category is the name of the directory
        /// that contains templateInfo.Path, and DownloadUri is that path itself.
        /// </summary>
        public static T GetTemplate<T>(TemplateInfo templateInfo) where T : TemplateData, new()
        {
            var template = TemplateHelper.ExtractVSTemplate(templateInfo.Archive);

            var fileInfo = new FileInfo(templateInfo.Path);
            T viewModel = new T()
            {
                Name = template.TemplateData.Name.Value,
                Description = template.TemplateData.Description.Value,
                Category = fileInfo.Directory.Name,
                Identifier = template.TemplateData.TemplateID,
                Group = template.TemplateData.TemplateGroupID,
                DefaultName = template.TemplateData.DefaultName,
                DownloadUri = templateInfo.Path,
                ProjectSubType = template.TemplateData.ProjectSubType,
                Hidden = template.TemplateData.Hidden,
            };

            // SortOrder and Icon are set only when the template provides a number and an icon, so
            // otherwise T keeps its defaults.
            int sortOrder;
            if (int.TryParse(template.TemplateData.SortOrder, out sortOrder))
            {
                viewModel.SortOrder = sortOrder;
            }

            if (template.TemplateData.Icon != null)
            {
                viewModel.Icon = template.TemplateData.Icon.Value;
            }

            if (viewModel is ProjectTemplateData)
            {
                PrepareProjectTemplate(template, viewModel as ProjectTemplateData);
            }

            if (viewModel is ItemTemplateData)
            {
                PrepareItemTemplate(template, viewModel as ItemTemplateData);
            }

            return viewModel;
        }

        /// <summary>
        /// For item templates, the ProjectType element supplies the language name.
        /// </summary>
        private static void PrepareItemTemplate(VSTemplate template, ItemTemplateData itemTemplateData)
        {
            itemTemplateData.LanguageName = template.TemplateData.ProjectType;

            int sortOrder = 0;
            if (int.TryParse(template.TemplateData.SortOrder, out sortOrder))
            {
                itemTemplateData.SortOrder = sortOrder;
            }
        }

        private static void PrepareProjectTemplate(VSTemplate template, ProjectTemplateData projectTemplateData)
        {
            projectTemplateData.ProjectSubType = template.TemplateData.ProjectSubType;
        }

        internal static VSTemplate ExtractVSTemplate(IArchive archive)
        {
            // Single throws unless exactly one entry key ends with ".vstemplate". The check is
            // case-sensitive.
            var vstemplateEntry = archive.Entries.Where(e => e.Key.EndsWith(".vstemplate")).Single();
            using (var stream = vstemplateEntry.OpenEntryStream())
            {
                var serializer = new XmlSerializer(typeof(VSTemplate));
                // DTDs are ignored and no resolver is set, so the XML reader loads no external
                // resources. A root that is not a VSTemplate yields null.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (var reader = XmlReader.Create(stream, settings))
                {
                    var template = serializer.Deserialize(reader) as VSTemplate;
                    return template;
                }
            }
        }
    }

}
