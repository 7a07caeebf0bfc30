/*
 * Describes one entry of a file-type filter and renders it as a "label|patterns" string. The label
 * lists the patterns separated by "; " and the pattern part separates them by ";". A filter needs
 * a description and at least one extension.
 */
namespace Telerik.BlackDragon.Client.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class FileTypeFilter
    {
        /// <summary>
        /// Becomes the pattern "*.*" once GetPatterns adds the "*." prefix.
        /// </summary>
        public const string AllFilesExtension = "*";

        public FileTypeFilter()
            : this("All Files", AllFilesExtension)
        {
        }

        /// <summary>
        /// Extensions are given without the leading dot, because GetPatterns adds "*.". The array
        /// is copied into a new list, so later changes to the caller's array do not reach the
        /// filter.
        /// </summary>
        public FileTypeFilter(string description, params string[] extensions)
        {
            if (string.IsNullOrWhiteSpace(description))
            {
                throw new ArgumentException("The description is required");
            }

            if (!extensions.Any())
            {
                throw new ArgumentException("At least one extension must be specified");
            }

            this.Description = description;
            this.Extensions = new List<string>(extensions);
        }

        public string Description { get; private set; }

        public IList<string> Extensions { get; private set; }

        public override string ToString()
        {
            var patterns = this.GetPatterns();
            // For example, "Images" with "png" and "jpg" gives "Images (*.png;
            // *.jpg)|*.png;*.jpg". The default filter gives "All Files (*.*)|*.*".
            return string.Format("{0} ({1})|{2}", this.Description, string.Join("; ", patterns), string.Join(";", patterns));
        }

        private IEnumerable<string> GetPatterns()
        {
            return this.Extensions.Select(e => string.Format("*.{0}", e));
        }
    }
}
