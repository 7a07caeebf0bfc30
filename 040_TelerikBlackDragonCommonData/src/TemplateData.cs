/*
 * Describes a template with display, grouping and download metadata. It supports shallow copies
 * through Clone and derives a one-line summary from Description. ItemTemplateData extends it with
 * a language name.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System;
    using System.Diagnostics;

    [DebuggerDisplay("Name: {Name} DownloadUri: {DownloadUri}")]
    public class TemplateData : ICloneable
    {
        public TemplateData()
        {
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ShortDescription
        {
            get
            {
                // Returns the text before the first newline, so "Intro\nMore" gives "Intro". When
                // there is no newline, or the newline is at index zero, Description is returned
                // whole. A null Description throws.
                int newLineIndex = this.Description.IndexOf('\n');
                if (newLineIndex > 0)
                {
                    return this.Description.Substring(0, newLineIndex);
                }

                return this.Description;
            }
        }

        public string Category { get; set; }

        public string Group { get; set; }

        public string Identifier { get; set; }

        public string Icon { get; set; }

        public string DownloadUri { get; set; }

        public string DefaultName { get; set; }

        public int SortOrder { get; set; }

        public string ProjectSubType { get; set; }

        public bool Hidden { get; set; }
        
        public object Clone()
        {
            // The copy is shallow, but every field is a string, int or bool, so the copy shares no
            // mutable state with the original.
            return this.MemberwiseClone();
        }
    }

    public class ItemTemplateData : TemplateData
    {
        public string LanguageName { get; set; }
    }
}
